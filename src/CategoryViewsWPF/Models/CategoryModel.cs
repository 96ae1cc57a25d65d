/*
 * Holds one category in a node's checklist; a nullable CheckState lets it be indeterminate, which
 * selection reads treat as unchecked.
 */
namespace FTM.Shared.Controls.CategoryViewsWPF.Models
{
    public class CategoryModel
    {
        public string Name { get; set; }
        public bool? CheckState { get; set; }
        public int Index { get; private set; }

        public CategoryModel(int index, string name, bool? checkState)
        {
            Index = index;
            Name = name;
            CheckState = checkState;
        }
    }
}
