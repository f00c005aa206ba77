/*
 * Declares typed P/Invoke entry points into the Objective-C runtime functions objc_msgSend and
 * objc_msgSendSuper, so managed code can send a selector to a native object with a fixed list of
 * arguments. Those runtime functions accept whatever arguments the target method expects, so each
 * declaration pins down one exact signature. The name gives the return type, then the runtime
 * function, then each argument type in order. Every objc_msgSend declaration has an
 * objc_msgSendSuper partner with the same arguments. The class holds no mutable state, only the
 * library path and a reference to its own assembly.
 */
using System;
using System.Runtime.InteropServices;

using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace ApiDefinition {
	
	/// <summary>
	/// Static container of native bindings; nothing is instantiated. A caller picks the overload
	/// whose name spells out the argument types of the Objective-C method being invoked. It passes
	/// the object handle and a selector handle first, then the method's arguments in the order the
	/// native method declares them.
	/// </summary>
	internal class Messaging {
		/// <summary>
		/// Absolute path of the system Objective-C runtime library. Every DllImport below loads
		/// from it, so all the bindings resolve against the same image.
		/// </summary>
		const string LIBOBJC_DYLIB = "/usr/lib/libobjc.dylib";

		/// <summary>
		/// Zero-argument send returning a pointer-sized value, typically an object handle. The
		/// result is a raw IntPtr; wrapping it or managing its reference count is left to the
		/// caller.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend (IntPtr receiever, IntPtr selector);
		/// <summary>
		/// Super variant: the runtime's objc_msgSendSuper expects its first argument to point to an
		/// objc_super structure, which holds the receiver and the class to start the method lookup
		/// from, rather than to the object itself. Despite sharing the IntPtr type, the first
		/// argument here must therefore be that structure's address.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper (IntPtr receiever, IntPtr selector);
		/// <summary>
		/// One pointer-sized argument, usually another object handle or a native pointer, passed
		/// through unchanged.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_IntPtr  (IntPtr receiever, IntPtr selector, IntPtr arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr (IntPtr receiever, IntPtr selector, IntPtr arg1);

		/// <summary>
		/// Sends a message whose native method returns nothing; any value left in the return
		/// register is ignored.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend           (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper             (IntPtr receiver, IntPtr selector);

		/// <summary>
		/// uint is always 32 bits on every platform, unlike nint. Choosing uint versus nint must
		/// match the native parameter's width, or the arguments that follow will be read from the
		/// wrong place.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_UInt32           (IntPtr receiver, IntPtr selector, uint arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_UInt32             (IntPtr receiver, IntPtr selector, uint arg1);

		/// <summary>
		/// A single byte argument, for native parameters declared as 8-bit values.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_byte           (IntPtr receiver, IntPtr selector, byte arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_byte             (IntPtr receiver, IntPtr selector, byte arg1);
		
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr           (IntPtr receiver, IntPtr selector, IntPtr arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr             (IntPtr receiver, IntPtr selector, IntPtr arg1);
		/// <summary>
		/// nint is pointer-sized: 64 bits on a 64-bit process and 32 bits on a 32-bit one. That
		/// matches native integer types whose width follows the architecture.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_nint           (IntPtr receiver, IntPtr selector, nint arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_nint             (IntPtr receiver, IntPtr selector, nint arg1);
		/// <summary>
		/// Two arguments, an object or pointer followed by a native-width integer. Argument order
		/// here is positional and must mirror the selector's parameter order exactly.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_nint           (IntPtr receiver, IntPtr selector, IntPtr arg1, nint arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_nint             (IntPtr receiver, IntPtr selector, IntPtr arg1, nint arg2);
		/// <summary>
		/// No MarshalAs attribute is given, so bool uses the runtime's default P/Invoke marshalling
		/// for this parameter. Any native method bound through the bool overloads receives whatever
		/// representation that default produces.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_bool           (IntPtr receiver, IntPtr selector, bool arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_bool             (IntPtr receiver, IntPtr selector, bool arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_nint_nint        (IntPtr receiver, IntPtr selector, nint arg1, nint arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_nint_nint          (IntPtr receiver, IntPtr selector, nint arg1, nint arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_nint_nint        (IntPtr receiver, IntPtr selector, IntPtr arg1, nint arg2, nint arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_nint_nint          (IntPtr receiver, IntPtr selector, IntPtr arg1, nint arg2, nint arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_UInt32_nint        (IntPtr receiver, IntPtr selector, uint arg1, nint arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_UInt32_nint          (IntPtr receiver, IntPtr selector, uint arg1, nint arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_UInt32        (IntPtr receiver, IntPtr selector, IntPtr arg1, uint arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_UInt32          (IntPtr receiver, IntPtr selector, IntPtr arg1, uint arg2);
		/// <summary>
		/// Five arguments after the selector: a pointer, two 32-bit values, a native-width integer
		/// and a bool. Longer signatures like this one exist because objc_msgSend cannot check
		/// arguments at runtime. Every distinct parameter list of a called method needs its own
		/// declaration, and reusing a near match would pass misplaced values.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_UInt32_UInt32_nint_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, uint arg2, uint arg3, nint arg4, bool arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_UInt32_UInt32_nint_bool   (IntPtr receiver, IntPtr selector, IntPtr arg1, uint arg2, uint arg3, nint arg4, bool arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_UInt32_UInt32_nint_bool_nint (IntPtr receiver, IntPtr selector, IntPtr arg1, uint arg2, uint arg3, nint arg4, bool arg5, nint arg6);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_UInt32_UInt32_nint_bool_nint   (IntPtr receiver, IntPtr selector, IntPtr arg1, uint arg2, uint arg3, nint arg4, bool arg5, nint arg6);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_UInt32_UInt32_nint_bool_UInt32(IntPtr receiver, IntPtr selector, IntPtr arg1, uint arg2, uint arg3, nint arg4, bool arg5, uint arg6);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_UInt32_UInt32_nint_bool_UInt32  (IntPtr receiver, IntPtr selector, IntPtr arg1, uint arg2, uint arg3, nint arg4, bool arg5, uint arg6);
		/// <summary>
		/// Pointer, two native-width integers, a 32-bit value and two more native-width integers.
		/// On a 64-bit process these occupy widths of 8, 8, 8, 4, 8 and 8 bytes. Swapping the uint
		/// and a neighbouring nint would shift how the callee reads every later argument.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_nint_nint_UInt32_nint_nint(IntPtr receiver, IntPtr selector, IntPtr arg1, nint arg2, nint arg3, uint arg4, nint arg5, nint arg6);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_nint_nint_UInt32_nint_nint  (IntPtr receiver, IntPtr selector, IntPtr arg1, nint arg2, nint arg3, uint arg4, nint arg5, nint arg6);
		/// <summary>
		/// Extends the previous signature with a seventh native-width integer. The overloads that
		/// follow vary only the last type, so pick by the full name, not the prefix.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_nint_nint_UInt32_nint_nint_nint(IntPtr receiver, IntPtr selector, IntPtr arg1, nint arg2, nint arg3, uint arg4, nint arg5, nint arg6, nint arg7);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_nint_nint_UInt32_nint_nint_nint  (IntPtr receiver, IntPtr selector, IntPtr arg1, nint arg2, nint arg3, uint arg4, nint arg5, nint arg6, nint arg7);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_nint_nint_UInt32_nint_nint_UInt32(IntPtr receiver, IntPtr selector, IntPtr arg1, nint arg2, nint arg3, uint arg4, nint arg5, nint arg6, uint arg7);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_nint_nint_UInt32_nint_nint_UInt32 (IntPtr receiver, IntPtr selector, IntPtr arg1, nint arg2, nint arg3, uint arg4, nint arg5, nint arg6, uint arg7);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_UInt32_UInt32_nint(IntPtr receiver, IntPtr selector, IntPtr arg1, uint arg2, uint arg3, nint arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_UInt32_UInt32_nint  (IntPtr receiver, IntPtr selector, IntPtr arg1, uint arg2, uint arg3, nint arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_UInt32_UInt32_nint_nint (IntPtr receiver, IntPtr selector, IntPtr arg1, uint arg2, uint arg3, nint arg4, nint arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_UInt32_UInt32_nint_nint   (IntPtr receiver, IntPtr selector, IntPtr arg1, uint arg2, uint arg3, nint arg4, nint arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_UInt32_UInt32_nint_UInt32(IntPtr receiver, IntPtr selector, IntPtr arg1, uint arg2, uint arg3, nint arg4, uint arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_UInt32_UInt32_nint_UInt32  (IntPtr receiver, IntPtr selector, IntPtr arg1, uint arg2, uint arg3, nint arg4, uint arg5);
		/// <summary>
		/// Mixes bool, native-width and 32-bit arguments. Each bool position follows the default
		/// marshalling noted above, independently of its neighbours.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_bool_nint_bool_UInt32 (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, nint arg3, bool arg4, uint arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_bool_nint_bool_UInt32   (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, nint arg3, bool arg4, uint arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_bool_UInt32 (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, uint arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_bool_UInt32   (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, uint arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_bool_nint_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, nint arg3, bool arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_bool_nint_bool   (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, nint arg3, bool arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_bool   (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_bool_nint_bool_UInt32_nint (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, nint arg3, bool arg4, uint arg5, nint arg6);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_bool_nint_bool_UInt32_nint   (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, nint arg3, bool arg4, uint arg5, nint arg6);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_bool_UInt32_nint (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, uint arg3, nint arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_bool_UInt32_nint   (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, uint arg3, nint arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_bool_nint_bool_nint (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, nint arg3, bool arg4, nint arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_bool_nint_bool_nint   (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, nint arg3, bool arg4, nint arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_bool_nint (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, nint arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_bool_nint   (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, nint arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_bool_nint_bool_UInt32_UInt32 (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, nint arg3, bool arg4, uint arg5, uint arg6);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_bool_nint_bool_UInt32_UInt32   (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, nint arg3, bool arg4, uint arg5, uint arg6);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_bool_UInt32_UInt32 (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, uint arg3, uint arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_IntPtr_bool_UInt32_UInt32   (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2, uint arg3, uint arg4);
		/// <summary>
		/// Passes a CGRect structure by value as the first argument, followed by a 32-bit value.
		/// The struct's managed layout must match the native rectangle, since its fields are copied
		/// into the call as-is.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public extern static void void_objc_msgSend_CGRect_UInt32 (IntPtr receiver, IntPtr selector, CGRect arg1, uint arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern void void_objc_msgSendSuper_CGRect_UInt32   (IntPtr receiver, IntPtr selector, CGRect arg1, uint arg2);

		/// <summary>
		/// Sends one 32-bit argument and returns a pointer-sized result, usually an object handle
		/// the caller must wrap or retain as appropriate.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_UInt32 (IntPtr receiver, IntPtr selector, uint arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper_UInt32 (IntPtr receiver, IntPtr selector, uint arg1);
		/// <summary>
		/// Reference to the assembly that contains Messaging, computed once when the class is first
		/// initialised and then shared by every user of the field.
		/// </summary>
		internal static System.Reflection.Assembly this_assembly = typeof (Messaging).Assembly;
	
	}

		
}
