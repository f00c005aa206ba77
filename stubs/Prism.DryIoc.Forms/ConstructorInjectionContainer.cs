// Stand-in for the DryIoc container behind Prism.DryIoc.Forms: registrations and constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prism.Ioc;

namespace Prism.DryIoc
{
    /// <summary>
    /// Resolves a type through its registration (transient, singleton or instance; the latest registration
    /// wins), or, for a concrete class that is not registered, by creating it (a page or view model asked for by
    /// type, or a plain class a constructor needs). Creation uses the public
    /// constructor with the most parameters that can all be supplied: from the given instances, from the
    /// container, or from the parameter's default value.
    /// </summary>
    public class ConstructorInjectionContainer : IContainerExtension
    {
        private readonly Dictionary<(Type Type, string Name), Registration> registrations = new Dictionary<(Type Type, string Name), Registration>();
        private readonly object gate = new object();

        public IContainerRegistry Register(Type from, Type to)
        {
            return Add(from, null, new Registration { ImplementationType = to });
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            return Add(from, name, new Registration { ImplementationType = to });
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            return Add(from, null, new Registration { ImplementationType = to, IsSingleton = true });
        }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            return Add(type, null, new Registration { Instance = instance, IsSingleton = true });
        }

        public bool IsRegistered(Type type)
        {
            return IsRegistered(type, null);
        }

        public bool IsRegistered(Type type, string name)
        {
            lock (gate)
            {
                return registrations.ContainsKey((type, name));
            }
        }

        public object Resolve(Type type)
        {
            return Resolve(type, Array.Empty<(Type, object)>());
        }

        public object Resolve(Type type, string name)
        {
            Registration registration;
            lock (gate)
            {
                if (!registrations.TryGetValue((type, name), out registration))
                {
                    throw new InvalidOperationException($"Nothing is registered as {type} under the name '{name}'.");
                }
            }
            return Resolve(registration, Array.Empty<(Type, object)>(), new Stack<Type>());
        }

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            return Resolve(type, parameters ?? Array.Empty<(Type, object)>(), new Stack<Type>());
        }

        private IContainerRegistry Add(Type type, string name, Registration registration)
        {
            lock (gate)
            {
                registrations[(type, name)] = registration;
            }
            return this;
        }

        private object Resolve(Type type, (Type Type, object Instance)[] parameters, Stack<Type> resolving)
        {
            Registration registration;
            lock (gate)
            {
                registrations.TryGetValue((type, null), out registration);
            }
            if (registration != null)
            {
                return Resolve(registration, parameters, resolving);
            }
            if (type.IsAbstract || type.IsInterface)
            {
                throw new InvalidOperationException($"Nothing is registered as {type}.");
            }
            return Create(type, parameters, resolving);
        }

        private object Resolve(Registration registration, (Type Type, object Instance)[] parameters, Stack<Type> resolving)
        {
            if (!registration.IsSingleton)
            {
                return Create(registration.ImplementationType, parameters, resolving);
            }
            lock (registration)
            {
                if (registration.Instance == null)
                {
                    registration.Instance = Create(registration.ImplementationType, Array.Empty<(Type, object)>(), resolving);
                }
                return registration.Instance;
            }
        }

        private bool CanSupply(Type type, (Type Type, object Instance)[] parameters)
        {
            if (parameters.Any(parameter => parameter.Type == type))
            {
                return true;
            }
            lock (gate)
            {
                if (registrations.ContainsKey((type, null)))
                {
                    return true;
                }
            }
            return IsCreatableWithoutRegistration(type);
        }

        /// <summary>
        /// A concrete class that is not registered is created on request, except elements of the user interface
        /// (a page taking a page, as a navigation page does, gets none) and delegates.
        /// </summary>
        private static bool IsCreatableWithoutRegistration(Type type)
        {
            return !type.IsAbstract && !type.IsInterface && !type.IsValueType && type != typeof(string)
                && !typeof(Xamarin.Forms.BindableObject).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.GetConstructors().Length > 0;
        }

        private object Create(Type type, (Type Type, object Instance)[] parameters, Stack<Type> resolving)
        {
            if (resolving.Contains(type))
            {
                throw new InvalidOperationException($"{type} depends on itself: {string.Join(" → ", resolving.Reverse().Select(each => each.Name))} → {type.Name}.");
            }
            var constructors = type.GetConstructors().OrderByDescending(each => each.GetParameters().Length).ToList();
            var constructor = constructors.FirstOrDefault(each => each.GetParameters().All(parameter => parameter.HasDefaultValue || CanSupply(parameter.ParameterType, parameters)));
            if (constructor == null)
            {
                var missing = constructors.SelectMany(each => each.GetParameters())
                    .Where(parameter => !parameter.HasDefaultValue && !CanSupply(parameter.ParameterType, parameters))
                    .Select(parameter => parameter.ParameterType.Name).Distinct();
                throw new InvalidOperationException($"{type} has no public constructor whose parameters can all be supplied (nothing is registered as {string.Join(", ", missing)}).");
            }
            resolving.Push(type);
            try
            {
                var arguments = constructor.GetParameters().Select(parameter => Supply(parameter, parameters, resolving)).ToArray();
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException exception) when (exception.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                throw;
            }
            finally
            {
                resolving.Pop();
            }
        }

        private object Supply(ParameterInfo parameter, (Type Type, object Instance)[] parameters, Stack<Type> resolving)
        {
            foreach (var given in parameters)
            {
                if (given.Type == parameter.ParameterType)
                {
                    return given.Instance;
                }
            }
            if (!CanSupply(parameter.ParameterType, parameters) && parameter.HasDefaultValue)
            {
                return parameter.DefaultValue;
            }
            return Resolve(parameter.ParameterType, Array.Empty<(Type, object)>(), resolving);
        }

        private sealed class Registration
        {
            public Type ImplementationType { get; set; }

            public bool IsSingleton { get; set; }

            public object Instance { get; set; }
        }
    }
}
