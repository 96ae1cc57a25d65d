/*
 * Value-type record of a category's index, name and nullable check state.
 */
namespace FTM.Shared.Controls.CategoryViewsWPF.TypesAndDTO
{
    using FTM.Shared.Controls.CategoryViewsWPF.Models;

    public struct Category
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public bool? IsChecked { get; set; }

        /// <summary>
        /// ": this()" zero-initialises the struct before the auto-properties are assigned.
        /// </summary>
        public Category(int index, string name, bool? isChecked)
            : this()
        {
            Index = index;
            Name = name;
            IsChecked = isChecked;
        }
    }
}
