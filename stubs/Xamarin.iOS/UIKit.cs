// Stand-in for the UIKit namespace of the iOS platform SDK: 004's StarIoExt.cs imports it but uses
// nothing from it, and a namespace only exists for the compiler once it holds a type.
namespace UIKit
{
    internal static class UIKitNamespace
    {
    }
}
