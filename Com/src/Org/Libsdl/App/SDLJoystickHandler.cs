/*
 * Lets C# code call the Java joystick handler and lets Java call back into managed overrides. Each
 * of the two methods, HandleMotionEvent and PollInputDevices, has three parts. The first is a
 * lazily cached delegate. The second is a static `n_` method that Java invokes and that resolves
 * the managed peer before calling the virtual method. The third is that virtual method, which
 * calls the Java method of the same name through the shared `_members`. Null motion events map to
 * a zero handle when going to Java and to null when coming back.
 */
using System;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Android.Runtime;
using Java.Interop;

namespace Org.Libsdl.App {
	// Metadata.xml XPath class reference: path="/api/package[@name='org.libsdl.app']/class[@name='SDLJoystickHandler']"
	[global::Android.Runtime.Register ("org/libsdl/app/SDLJoystickHandler", DoNotGenerateAcw=true)]
	public class SDLJoystickHandler : global::Java.Lang.Object {
		/// <summary>
		/// Cached callback for `handleMotionEvent`; it stays null until the getter below first
		/// runs.
		/// </summary>
		static Delegate? cb_handleMotionEvent_Landroid_view_MotionEvent_;
#pragma warning disable 0169
		/// <summary>
		/// Builds the wrapper delegate on first use and returns the same instance afterwards.
		/// </summary>
		static Delegate GetHandleMotionEvent_Landroid_view_MotionEvent_Handler ()
		{
			if (cb_handleMotionEvent_Landroid_view_MotionEvent_ == null)
				cb_handleMotionEvent_Landroid_view_MotionEvent_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_HandleMotionEvent_Landroid_view_MotionEvent_);
			return cb_handleMotionEvent_Landroid_view_MotionEvent_;
		}

		/// <summary>
		/// Entry point called from Java with the JNI environment, the receiver handle and the event
		/// handle. It resolves both to managed objects without taking ownership of either
		/// reference.
		/// </summary>
		static bool n_HandleMotionEvent_Landroid_view_MotionEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Org.Libsdl.App.SDLJoystickHandler __this = global::Java.Lang.Object.GetObject<global::Org.Libsdl.App.SDLJoystickHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A zero `native_p0` yields null, which is passed on to HandleMotionEvent unchanged.
			global::Android.Views.MotionEvent? p0 = global::Java.Lang.Object.GetObject<global::Android.Views.MotionEvent> (native_p0, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.HandleMotionEvent (p0);
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// The attribute names the Java method, its JNI signature (one MotionEvent argument,
		/// returns boolean) and the getter above that supplies the callback delegate.
		/// </summary>
		[Register ("handleMotionEvent", "(Landroid/view/MotionEvent;)Z", "GetHandleMotionEvent_Landroid_view_MotionEvent_Handler")]
		public virtual unsafe bool HandleMotionEvent (global::Android.Views.MotionEvent? p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null event is sent to Java as a zero handle, that is, a Java null.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				// Looks up the method by name and signature and dispatches virtually, so a Java
				// subclass override runs.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("handleMotionEvent.(Landroid/view/MotionEvent;)Z", this, __args);
				return __rm;
			} finally {
				// Keeps `p0` reachable until the Java call returns, so its peer is not collected
				// while Java still uses the handle.
				GC.KeepAlive (p0);
			}
		}

		/// <summary>
		/// Binds to the JNI class "org/libsdl/app/SDLJoystickHandler". Every lookup and call in
		/// this class uses it.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("org/libsdl/app/SDLJoystickHandler", typeof (SDLJoystickHandler));
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Wraps an existing Java handler; `transfer` decides who owns the given reference.
		/// </summary>
		protected SDLJoystickHandler (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Cached callback for `pollInputDevices`, built the same lazy way as the motion-event
		/// callback.
		/// </summary>
		static Delegate? cb_pollInputDevices;
#pragma warning disable 0169
		static Delegate GetPollInputDevicesHandler ()
		{
			if (cb_pollInputDevices == null)
				cb_pollInputDevices = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_PollInputDevices);
			return cb_pollInputDevices;
		}

		/// <summary>
		/// Called from Java with no arguments besides the receiver; it forwards to the managed
		/// PollInputDevices.
		/// </summary>
		static void n_PollInputDevices (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Libsdl.App.SDLJoystickHandler __this = global::Java.Lang.Object.GetObject<global::Org.Libsdl.App.SDLJoystickHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.PollInputDevices ();
		}
#pragma warning restore 0169

		[Register ("pollInputDevices", "()V", "GetPollInputDevicesHandler")]
		public virtual unsafe void PollInputDevices ()
		{
			try {
				// Calls Java `pollInputDevices` with no arguments ("()V") and ignores no result,
				// since it returns void.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("pollInputDevices.()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Returns the shared static binding for all instances.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
	}
}
