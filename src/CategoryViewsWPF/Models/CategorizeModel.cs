/*
 * Turns a set of nodes and a fixed list of categories into editable per-node checklists, then
 * records what changed after editing. LoadAllNodes builds fresh NodeModel objects from the stored
 * nodes each time it runs, so the stored data acts as the unedited baseline. ApplyChanged diffs
 * that baseline against the edited list into ChangedCategories and keeps the edited node when the
 * list holds exactly one. GetSelectedCategories reads that kept node, so it returns an empty list
 * until ApplyChanged has run on a single-node list.
 */
using FTM.Shared.Controls.CategoryViewsWPF.TypesAndDTO;
using MyFamily.Shared.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace FTM.Shared.Controls.CategoryViewsWPF.Models
{
    public class CategorizeModel
    {
        private List<Node> _nodes;
        private List<Category> _categories;
        public IReadOnlyList<Node> Nodes { get { return _nodes; } }
        public IReadOnlyList<Actions> ChangedCategories { get; private set; }

        public string ItemsType { get; internal set; }
        public CategoryType CategoryType { get; private set; }
        private NodeModel _nodeModel;

        public CategorizeModel(IList<Node> nodes, IList<Category> categories, CategoryType type)
        {
            // ToList copies the caller's lists, so later changes to them do not alter the
            // baseline.
            _nodes = nodes.ToList();
            _categories = categories.ToList();
            this.CategoryType = type;
            ItemsType = string.Format("{0}:", type);
        }

        public IList<NodeModel> LoadAllNodes()
        {
            return Nodes.Select(x => LoadNode(x)).ToList();
        }

        private NodeModel LoadNode(Node node)
        {
            // Every known category appears for every node, matched by Name: a node lacking "Work"
            // gets "Work" unchecked, and if a node lists a name twice, the first entry's IsChecked
            // wins.
            var categories = _categories.Select(x => new CategoryModel(x.Index, x.Name, node.Categories.Any(y => y.Name == x.Name) ? node.Categories.FirstOrDefault(y => y.Name == x.Name).IsChecked : false)).ToList();
            return new NodeModel(node.index, node.Name, categories);
        }

        public void ApplyChanged(IList<NodeModel> list)
        {
            // LoadAllNodes reads the unchanged stored nodes, so the difference is taken against
            // the original state.
            ChangedCategories = CalcDifferenceBetweenLists.GetDifference(LoadAllNodes(), list);
            _nodeModel = list.Count == 1 ? list.First() : null;
        }

        public IList<string> GetSelectedCategories()
        {
            if (_nodeModel == null)
                return new List<string>();

            // A null (indeterminate) CheckState counts as not selected.
            return _nodeModel.Categories.Where(x => x.CheckState == true).Select(y => y.Name).ToList();
        }
    }
}
