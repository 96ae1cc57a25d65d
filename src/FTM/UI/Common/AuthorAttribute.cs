using System;

namespace FTM.UI.Common
{
    /// <summary>
    /// Names the author of a piece of code.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class AuthorAttribute : Attribute
    {
        public AuthorAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
