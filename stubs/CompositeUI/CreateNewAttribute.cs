// Stand-in for Microsoft.Practices.ObjectBuilder: the attributes that the library's files use.
using System;

namespace Microsoft.Practices.ObjectBuilder
{
    /// <summary>
    /// Asks the builder to create a new object for the property or parameter.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public sealed class CreateNewAttribute : Attribute
    {
    }
}
