// Stand-in for the ObjCRuntime namespace of the iOS platform SDK: the binding-definition attributes
// that 004's StarIoExt.cs puts on its interface. Here they only mark the definitions; no binding
// generator reads them.
using System;

namespace ObjCRuntime
{
    /// <summary>
    /// Names the Objective-C class a binding definition derives from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, AllowMultiple = false)]
    public sealed class BaseTypeAttribute : Attribute
    {
        public BaseTypeAttribute(Type baseType)
        {
            BaseType = baseType;
        }

        public Type BaseType { get; }
    }

    /// <summary>
    /// Marks a bound member as a class (static) member of the Objective-C type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class StaticAttribute : Attribute
    {
    }
}
