// Stand-in for ReactiveUI.Fody (Helpers): the [Reactive] marker that the weaver in Weaver/ acts on.
using System;

namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute { }
}
