// Stand-in for Mono.Android's Android.Runtime: binding attributes, handle ownership, peer members, native wrappers, resource ids.
using System;
using Java.Interop;

namespace Android.Runtime
{
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) => Name = name;
        public RegisterAttribute(string name, string signature, string connector) : this(name) { Signature = signature; Connector = connector; }
        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1 }

    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
    }

    public static class JNINativeWrapper
    {
        /// <summary>
        /// Returns the delegate unwrapped, so no exception marshaling is added around it as
        /// Mono.Android does.
        /// </summary>
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues() { }
    }
}
