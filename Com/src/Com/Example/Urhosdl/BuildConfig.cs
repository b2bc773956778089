/*
 * Exposes the Java BuildConfig class of this app package to C#: its build values are copied into
 * C# constants, and a shared peer-members object binds the managed type to the Java class by its
 * JNI name. The class handle, threshold overrides and both constructors all read that one static
 * `_members` instance. The constants are read at compile time and never cross into Java, while the
 * constructors do create or wrap a real Java object.
 */
namespace Com.Example.Urhosdl {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.example.urhosdl']/class[@name='BuildConfig']"
	[global::Android.Runtime.Register ("com/example/urhosdl/BuildConfig", DoNotGenerateAcw=true)]
	public sealed class BuildConfig : global::Java.Lang.Object {

		/// <summary>
		/// Binds by the JNI class name "com/example/urhosdl/BuildConfig". The class lookups and
		/// instance calls below go through this object, so the name must match the Java class
		/// exactly.
		/// </summary>
		internal static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/example/urhosdl/BuildConfig", typeof (BuildConfig));

		/// <summary>
		/// Handle of the Java class object, taken from the peer type that `_members` resolves.
		/// </summary>
		internal static global::System.IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returns the shared static binding, so every instance uses the same JNI class and method
		/// lookups.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// The base object compares against this Java class handle and the managed type below when
		/// dispatching calls.
		/// </summary>
		protected override global::System.IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists; `transfer` says whether this wrapper takes over
		/// the given JNI reference or leaves it with the caller.
		/// </summary>
		internal BuildConfig (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.example.urhosdl']/class[@name='BuildConfig']/constructor[@name='BuildConfig' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe BuildConfig ()
			: base (global::System.IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle means a Java object is already attached, so no second Java instance
			// is made.
			if (Handle != global::System.IntPtr.Zero)
				return;

			try {
				// Creates the Java object through its no-argument constructor, whose JNI signature
				// is "()V".
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				// Attaches the new object and takes ownership of the local reference. This must
				// come before FinishCreateInstance, which receives `this` and needs its handle
				// set.
				SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.example.urhosdl']/class[@name='BuildConfig']/field[@name='APPLICATION_ID']"
		[global::Android.Runtime.Register ("APPLICATION_ID")]
		public const global::System.String ApplicationId = "com.example.urhosdl";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.example.urhosdl']/class[@name='BuildConfig']/field[@name='BUILD_TYPE']"
		[global::Android.Runtime.Register ("BUILD_TYPE")]
		public const global::System.String BuildType = "release";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.example.urhosdl']/class[@name='BuildConfig']/field[@name='DEBUG']"
		[global::Android.Runtime.Register ("DEBUG")]
		public const global::System.Boolean Debug = (bool) false;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.example.urhosdl']/class[@name='BuildConfig']/field[@name='FLAVOR']"
		[global::Android.Runtime.Register ("FLAVOR")]
		public const global::System.String Flavor = "";

		// Metadata.xml XPath field reference: path="/api/package[@name='com.example.urhosdl']/class[@name='BuildConfig']/field[@name='VERSION_CODE']"
		[global::Android.Runtime.Register ("VERSION_CODE")]
		public const global::System.Int32 VersionCode = (int) 1;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.example.urhosdl']/class[@name='BuildConfig']/field[@name='VERSION_NAME']"
		[global::Android.Runtime.Register ("VERSION_NAME")]
		public const global::System.String VersionName = "1.0";
	}
}
