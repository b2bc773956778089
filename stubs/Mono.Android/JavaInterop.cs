// Stand-in for Java.Interop (JniPeerMembers, JniType, JniObjectReference, JniArgumentValue) and, as JavaVM, for the Java VM itself.
// No Java code of any library exists here: a call into Java prints "[java] <class>.<method><signature>" and answers the Java default.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Runtime;

namespace Java.Interop
{
    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            JniPeerType = new JniType(new JniObjectReference(JavaVM.Alloc()));
            InstanceMethods = new JniInstanceMethods(this);
        }

        internal string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType { get; }
        public JniInstanceMethods InstanceMethods { get; }

        public sealed unsafe class JniInstanceMethods
        {
            readonly JniPeerMembers members;
            internal JniInstanceMethods(JniPeerMembers members) => this.members = members;

            public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters) =>
                new JniObjectReference(JavaVM.Alloc());

            public void FinishCreateInstance(string constructorSignature, Java.Lang.Object self, JniArgumentValue* parameters) =>
                Report("<init>." + constructorSignature);

            public bool InvokeVirtualBooleanMethod(string encodedMember, Java.Lang.Object self, JniArgumentValue* parameters)
            {
                Report(encodedMember);
                return false;
            }

            public void InvokeVirtualVoidMethod(string encodedMember, Java.Lang.Object self, JniArgumentValue* parameters) => Report(encodedMember);

            void Report(string encodedMember) =>
                Console.WriteLine($"[java] {members.JniPeerTypeName.Replace('/', '.')}.{encodedMember.Replace(".(", "(")}");
        }
    }

    public sealed class JniType
    {
        internal JniType(JniObjectReference peerReference) => PeerReference = peerReference;
        public JniObjectReference PeerReference { get; }
    }

    public readonly struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle) => Handle = handle;
        public IntPtr Handle { get; }
    }

    public readonly struct JniArgumentValue
    {
        readonly IntPtr l;
        public JniArgumentValue(IntPtr value) => l = value;
    }

    // The Java side: objects are handles, each bound to its managed peer.
    public static class JavaVM
    {
        static long next = 0x1000;
        static readonly Dictionary<IntPtr, WeakReference<Java.Lang.Object>> peers = new();

        internal static IntPtr Alloc() => (IntPtr)Interlocked.Increment(ref next);

        internal static void Bind(IntPtr handle, Java.Lang.Object peer)
        {
            lock (peers) peers[handle] = new WeakReference<Java.Lang.Object>(peer);
        }

        internal static Java.Lang.Object Peer(IntPtr handle)
        {
            lock (peers) return peers.TryGetValue(handle, out var w) && w.TryGetTarget(out var p) ? p : null;
        }

        // Java creates an object of the class (e.g. "android/view/MotionEvent"); it has no managed peer yet.
        public static IntPtr NewObject(string jniClassName) => Alloc();

        // Java calls name+signature on the object: as JNI would, through the delegate that the handler getter named in the
        // method's [Register] returns, with (jnienv, this, args...); the answer is what the managed side returns.
        public static object Call(IntPtr self, string name, string signature, params IntPtr[] args)
        {
            var peer = Peer(self) ?? throw new ArgumentException("no managed peer for this Java object", nameof(self));
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = peer.GetType(); t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(all | BindingFlags.Instance))
                    if (m.GetCustomAttribute<RegisterAttribute>(false) is { } r && r.Name == name && r.Signature == signature)
                    {
                        var handler = (Delegate)t.GetMethod(r.Connector, all | BindingFlags.Static).Invoke(null, null);
                        return handler.DynamicInvoke(new object[] { IntPtr.Zero, self }.Concat(args.Cast<object>()).ToArray());
                    }
            throw new MissingMethodException(peer.GetType().Name, name + signature);
        }
    }
}
