// Stand-in for the maker's Sytazo.Diagnostics.Annotations: code-analysis hints that nothing checks.
using System;

namespace Sytazo.Diagnostics.Annotations
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class NotNullAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
