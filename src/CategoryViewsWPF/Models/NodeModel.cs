/*
 * Holds one node's name, index and category checklist. Categories is stored as passed in, not
 * copied, so AddCategory and RemoveCategory change the caller's list too.
 */
using System;
using System.Collections.Generic;

namespace FTM.Shared.Controls.CategoryViewsWPF.Models
{
    public class NodeModel
    {
        public int Index { get; private set; }
        public string Name { get; set; }
        public IList<CategoryModel> Categories { get; set; }
        public NodeModel(int index,string name, IList<CategoryModel> categories)
        {
            this.Index = index;
            this.Name = name;
            this.Categories = categories;
        }

        internal void AddCategory(CategoryModel model)
        {
            // CategoryModel does not override Equals, so this check compares references and still
            // adds a different instance with the same name.
            if (Categories.Contains(model))
                return;
            Categories.Add(model);
        }

        internal void RemoveCategory(CategoryModel model)
        {
            // Does nothing if the instance is not in the list.
            Categories.Remove(model);
        }
    }
}
