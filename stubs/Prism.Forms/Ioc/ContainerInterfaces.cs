// Stand-in for Prism's container abstraction (Prism.Ioc in Prism.Core and Prism.Forms): registration and resolution.
using System;

namespace Prism.Ioc
{
    /// <summary>Registrations the application and the platform make at start.</summary>
    public interface IContainerRegistry
    {
        /// <summary>Each resolution of <paramref name="from"/> creates a new <paramref name="to"/>.</summary>
        IContainerRegistry Register(Type from, Type to);

        /// <summary>Each resolution of <paramref name="from"/> under <paramref name="name"/> creates a new <paramref name="to"/>.</summary>
        IContainerRegistry Register(Type from, Type to, string name);

        /// <summary>The first resolution of <paramref name="from"/> creates the one <paramref name="to"/> kept after.</summary>
        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry RegisterInstance(Type type, object instance);

        bool IsRegistered(Type type);

        bool IsRegistered(Type type, string name);
    }

    /// <summary>Resolution with constructor injection.</summary>
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, string name);

        /// <summary>Resolves <paramref name="type"/>, using the given instances for constructor parameters of those types.</summary>
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    /// <summary>A container that both takes registrations and resolves.</summary>
    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
    }
}
