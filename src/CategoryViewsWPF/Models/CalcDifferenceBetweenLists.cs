using System.Collections.Generic;
using System.Linq;
using FTM.Shared.Controls.CategoryViewsWPF.TypesAndDTO;

namespace FTM.Shared.Controls.CategoryViewsWPF.Models
{
    /// <summary>
    /// Works out the changes between the stored nodes and the edited ones.
    /// </summary>
    public static class CalcDifferenceBetweenLists
    {
        /// <summary>
        /// Categories are matched by Index. Each category added, renamed or deleted gives one
        /// action (MediaID 0), and these come first; then each node's category whose tick changed
        /// gives one ChangedState action with the node's id. A new category counts as unticked
        /// before.
        /// </summary>
        public static List<Actions> GetDifference(IList<NodeModel> before, IList<NodeModel> after)
        {
            var result = new List<Actions>();
            var oldCategories = Categories(before);
            var newCategories = Categories(after);

            foreach (int index in oldCategories.Keys.Union(newCategories.Keys).OrderBy(i => i))
            {
                bool existed = oldCategories.TryGetValue(index, out string oldName);
                bool exists = newCategories.TryGetValue(index, out string newName);
                if (!existed)
                {
                    result.Add(new Actions(ActionTypes.Add, 0, null, newName));
                }
                else if (!exists)
                {
                    result.Add(new Actions(ActionTypes.Delete, 0, null, oldName));
                }
                else if (oldName != newName)
                {
                    result.Add(new Actions(ActionTypes.Rename, 0, null, newName, oldName));
                }
            }

            foreach (NodeModel node in after)
            {
                NodeModel stored = before.FirstOrDefault(n => n.Index == node.Index);
                foreach (CategoryModel category in node.Categories)
                {
                    bool? oldState = stored?.Categories.FirstOrDefault(c => c.Index == category.Index)?.CheckState ?? false;
                    if (oldState != category.CheckState)
                    {
                        result.Add(new Actions(ActionTypes.ChangedState, node.Index, category.CheckState, category.Name));
                    }
                }
            }
            return result;
        }

        private static Dictionary<int, string> Categories(IEnumerable<NodeModel> nodes)
        {
            var categories = new Dictionary<int, string>();
            foreach (CategoryModel category in nodes.SelectMany(n => n.Categories))
            {
                if (!categories.ContainsKey(category.Index))
                {
                    categories.Add(category.Index, category.Name);
                }
            }
            return categories;
        }
    }
}
