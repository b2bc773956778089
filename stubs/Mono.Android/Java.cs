// Stand-in for Mono.Android's Java.Lang (Object, Exception) and Java.IO (File): managed peers of Java objects held by handle.
using System;
using System.Reflection;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public class Object
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Object", typeof(Object));

        public Object() => SetHandle(JavaVM.Alloc(), JniHandleOwnership.TransferLocalRef);
        public Object(IntPtr handle, JniHandleOwnership transfer) { if (handle != IntPtr.Zero) SetHandle(handle, transfer); }

        public IntPtr Handle { get; private set; }
        public virtual JniPeerMembers JniPeerMembers => _members;
        protected virtual IntPtr ThresholdClass => _members.JniPeerType.PeerReference.Handle;
        protected virtual Type ThresholdType => _members.ManagedPeerType;

        /// <summary>
        /// transfer is ignored: no JNI reference is created or released, and the handle is only
        /// bound, weakly, to this peer.
        /// </summary>
        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            Handle = value;
            JavaVM.Bind(value, this);
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : Object => GetObject<T>(handle, transfer);

        // The known peer of the handle, else a new wrapper made through T's (IntPtr, JniHandleOwnership) constructor.
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : Object =>
            handle == IntPtr.Zero ? null : JavaVM.Peer(handle) as T ?? (T)Activator.CreateInstance(typeof(T),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { handle, transfer }, null);
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) => Path = path;
        public string Path { get; }
    }
}
