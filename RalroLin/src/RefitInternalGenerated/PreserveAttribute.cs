using System;

namespace RalroLin.RefitInternalGenerated
{
    /// <summary>
    /// Keeps the generated Refit client from being trimmed by the linker.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    sealed class PreserveAttribute : Attribute
    {
    }
}
