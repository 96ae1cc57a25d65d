/*
 * Value-type record of a node's index and name with the list of its categories.
 */
namespace FTM.Shared.Controls.CategoryViewsWPF.TypesAndDTO
{
    using System.Collections.Generic;

    public struct Node
    {
        public int index { get; set; }
        public string Name { get; set; }
        public IList<Category> Categories { get; set; }

        /// <summary>
        /// ": this()" zero-initialises the struct before the auto-properties are assigned.
        /// </summary>
        public Node(int index, string name, IList<Category> categories)
            : this()
        {
            this.index = index;
            Name = name;
            Categories = categories;
        }
    }
}
