// Stand-in for the Foundation namespace of the iOS platform SDK: the root Objective-C object type and
// the attribute that ties a bound member to its Objective-C selector, as 004's binding definitions
// name them.
using System;

namespace Foundation
{
    /// <summary>
    /// The root of the Objective-C object types.
    /// </summary>
    public class NSObject
    {
    }

    /// <summary>
    /// Ties a bound method or property to the Objective-C selector it sends.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string selector)
        {
            Selector = selector;
        }

        public string Selector { get; }
    }
}
