// Stand-in for Microsoft.Practices.CompositeUI (Composite UI Application Block): the attributes
// and members that the library's files use.
using System;

namespace Microsoft.Practices.CompositeUI.SmartParts
{
    /// <summary>
    /// Marks a view that a work item can show.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SmartPartAttribute : Attribute
    {
    }
}
