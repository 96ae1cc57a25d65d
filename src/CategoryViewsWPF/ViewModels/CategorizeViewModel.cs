/*
 * Runs a dialog for managing categories across one or more nodes. Nodes come from
 * CategorizeModel.LoadAllNodes and are wrapped in NodeViewModels; with more than one node a
 * summary node is inserted at position 0 whose states show whether each category is checked in
 * all, some or none of the real nodes. Add, rename and delete are applied to every node, so each
 * node holds the same category indexes. Check changes travel from CategoryViewModel through
 * NodeViewModel.CategoriesChanged into OnCategoriesChanged, which either pushes a summary change
 * down to all nodes or recomputes the summary. Ok hands only the real nodes to the model and
 * closes through ActionCloseWindow.
 */
namespace FTM.Shared.Controls.CategoryViewsWPF.ViewModels
{
    using FTM.Shared.Controls.CategoryViewsWPF.Models;
    using FTM.Shared.ViewModels;
    using FTM.Shared.Controls.CategoryViewsWPF.ViewModels.ViewModelEventArgs;
    using FTM.Shared.Controls.CategoryViewsWPF.Views;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using FTM.Shared.Controls.Properties;
    using FTM.Shared.Controls.CategoryViewsWPF.TypesAndDTO;
    using System.Windows.Forms;
    using System.Collections.ObjectModel;

    public class CategorizeViewModel : ViewModelBase
    {
        /// <summary>
        /// Last category index handed out. LoadData seeds it to one past the first node's highest
        /// index, or -1 when that node has none, and GetNextIndex advances it.
        /// </summary>
        private int _index;
        private CategoryViewModel _selectedCategory;
        private NodeViewModel _selectedNode;

        /// <summary>
        /// Commands must exist before LoadData, because setting SelectedNode there calls
        /// Clear.RaiseCanExecuteChanged, which would throw on a null Clear.
        /// </summary>
        public CategorizeViewModel(CategorizeModel model, string titleWindow)
        {
            this.Model = model;
            this.InitCommands();
            this.LoadData(titleWindow);
        }

        public CategorizeModel Model { get; private set; }

        /// <summary>
        /// Receives true from Ok and false from Cancel.
        /// </summary>
        public Action<bool> ActionCloseWindow { get; set; }
        /// <summary>
        /// Supplies the owner window for the delete prompt and the name dialog, so it must be set
        /// before Add, Edit or Delete runs.
        /// </summary>
        public Func<Window> GetWindow { get; set; }

        /// <summary>
        /// True only when a summary node was created, that is, when more than one node was loaded.
        /// </summary>
        public bool IsMultipleSelect { get; private set; }
        /// <summary>
        /// Set only in the single-node case, to that node's name.
        /// </summary>
        public string TextSelectedItem { get; private set; }
        public string TitleWindow { get; private set; }

        public string ItemsType => Model.ItemsType;

        /// <summary>
        /// Edit and Delete are enabled only while a category is selected, so both are re-evaluated
        /// on each change.
        /// </summary>
        public CategoryViewModel SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }

            set
            {
                _selectedCategory = value;
                RaisePropertyChanged("SelectedCategory");
                Edit.RaiseCanExecuteChanged();
                Delete.RaiseCanExecuteChanged();
            }
        }

        public NodeViewModel SelectedNode
        {
            get
            {
                return _selectedNode;
            }

            set
            {
                _selectedNode = value;
                RaisePropertyChanged("SelectedNode");
                Clear.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// When a summary node exists it is always at index 0.
        /// </summary>
        public IList<NodeViewModel> Nodes { get; set; } = new List<NodeViewModel>();

        public ICommand Ok { get; private set; }
        public ICommand Cancel { get; private set; }
        public ICommand Help { get; private set; }

        public ICommand Add { get; private set; }
        public RelayCommand Edit { get; private set; }
        public RelayCommand Delete { get; private set; }
        public RelayCommand Clear { get; private set; }
        public ICommand Reset { get; private set; }
        public ICommand OnSpaceClick { get; set; }

        private void InitCommands()
        {
            Ok = new RelayCommand(ApplyChanged);
            Cancel = new RelayCommand(() => CloseWindow(false));
            Help = new RelayCommand(ShowHelpInformation);

            Add = new RelayCommand(AddCategory);
            // Edit, Delete and Clear are typed as RelayCommand so their RaiseCanExecuteChanged can
            // be called.
            Edit = new RelayCommand(() => EditCategory(), () => SelectedCategory != null);
            Delete = new RelayCommand(() => DeleteCategory(), () => SelectedCategory != null);
            Clear = new RelayCommand(() => ClearSelection(), () => CanClearSelection());

            Reset = new RelayCommand(LoadAllNodes);
            OnSpaceClick = new RelayCommand(ChangeSelection);
        }

        private void LoadData(string titleWindow)
        {
            InitNodes();
            TitleWindow = titleWindow;
            IsMultipleSelect = Nodes.Any(x => x.IsSummary);
            if (!IsMultipleSelect)
            {
                TextSelectedItem = Nodes.FirstOrDefault()?.Name;
            }
            // With several nodes this selects the summary node.
            SelectedNode = Nodes.FirstOrDefault();
            if (SelectedNode != null)
            {
                // For example, categories with indexes 2 and 5 give 6. The summary node copies the
                // first real node's indexes, so the result is the same either way.
                _index = SelectedNode.Categories.Any() ? SelectedNode.Categories.Max(x => x.Model.Index) + 1 : -1;
            }

            RaisePropertyChanged("SelectedNode");
        }

        private void InitNodes()
        {
            Nodes = new List<NodeViewModel>();
            foreach (NodeModel node in Model.LoadAllNodes())
            {
                NodeViewModel viewModel = new NodeViewModel(node);
                viewModel.CategoriesChanged += OnCategoriesChanged;
                Nodes.Add(viewModel);
            }

            // A single node gets no summary; otherwise the summary is built from the first real
            // node's categories and its states are computed from all real nodes.
            if (Nodes.Count > 1)
            {
                AddSummaryNode();
                UpdateSummaryNode();
            }

            RaisePropertyChanged("Nodes");
        }

        private void OnCategoriesChanged(object sender, CategoriesChangedEventArgs e)
        {
            NodeViewModel node = sender as NodeViewModel;
            if (e.Action == ActionTypes.ChangedState)
            {
                // A summary change is copied to the same index in every node, the summary
                // included. SetCategoryState raises no StateChanged, so this does not re-enter the
                // handler, and true == e.NewState turns a null state into false.
                if (node.IsSummary)
                {
                    foreach (NodeViewModel item in Nodes)
                    {
                        // First throws when a node has no category with this index, which is why
                        // every change to the category set is applied to all nodes.
                        CategoryViewModel category = item.Categories.First(x => x.Model.Index.Equals(e.Model.Index));
                        category.SetCategoryState(true == e.NewState);
                    }
                }
                else
                {
                    if (Nodes.Count > 1)
                    {
                        UpdateSummaryNode();
                    }
                }
            }
            Clear.RaiseCanExecuteChanged();
        }

        private void AddCategory()
        {
            int index = GetNextIndex();
            string name = SelectCategoryName(FTM.Shared.Controls.Properties.Resources.TitleWindowAddCategory, string.Empty);
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            // Each node gets its own CategoryModel with the same index and name. SelectedCategory
            // ends as the view model added to the last node.
            foreach (NodeViewModel node in Nodes)
            {
                // Empty means the dialog was not confirmed.
                SelectedCategory = node.AddCategory(new CategoryModel(index, name, false));
            }
        }

        private void EditCategory()
        {
            string name = SelectCategoryName(FTM.Shared.Controls.Properties.Resources.TitleWindowRenameCategory, SelectedCategory?.Name);

            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            // RenameCategory matches by index, so the selected model renames its counterpart in
            // every node.
            foreach (NodeViewModel node in Nodes)
            {
                node.RenameCategory(SelectedCategory?.Model, name);
            }
        }

        private void DeleteCategory()
        {
            MessageBoxResult result = System.Windows.MessageBox.Show(this.GetWindow(), string.Format(GlobalStrings.AreYouSureYouWantToDeleteTheCategory, SelectedCategory.Name), FTM.Shared.Controls.Properties.Resources.TitleAlertDelecteCategory, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            CategoryModel category = SelectedCategory?.Model;
            // The neighbour is found before removal, because GetNextCategory needs the selected
            // category's position in its list.
            CategoryViewModel next = GetNextCategory();

            foreach (NodeViewModel node in Nodes)
            {
                node.RemoveCategory(category);
            }
            SelectedCategory = next;

            Clear.RaiseCanExecuteChanged();
        }

        private void ClearSelection()
        {
            // The raising mode is used, so each unchecked category fires StateChanged. On the
            // summary node this clears every node; on a real node it updates the summary.
            SelectedNode?.ClearAllSelection();
        }

        private bool CanClearSelection()
        {
            if (SelectedNode == null)
            {
                return false;
            }

            // Clear is possible when any category is checked (true) or mixed (null).
            return SelectedNode.Categories.Any(x => true == x.CheckState || null == x.CheckState);
        }

        /// <summary>
        /// Reset keeps the current categories and only restores check states from the model.
        /// </summary>
        private void LoadAllNodes()
        {
            SelectedNode = Nodes.FirstOrDefault();
            ResetCheckState();
            Clear.RaiseCanExecuteChanged();
        }

        private void CloseWindow(bool dialogResult)
        {
            ActionCloseWindow?.Invoke(dialogResult);
        }

        private void ShowHelpInformation()
        {
            // Only Media selects the media topic; every other category type selects the task
            // topic.
            string topic = Model.CategoryType == MyFamily.Shared.Interfaces.CategoryType.Media ?
                    FTM.Shared.Controls.Properties.Resources.MediaCategoryHelpPath
                    : FTM.Shared.Controls.Properties.Resources.TaskCategoryHelpPath;
            HelpUtility.ShowHelp(Utils.GetHelpFilePath(), HelpNavigator.Topic, topic);
        }

        private void ApplyChanged()
        {
            // The summary node is excluded, so only real nodes reach the model.
            Model.ApplyChanged(GetNodesWithoutSummaryNode());
            CloseWindow(true);
        }

        private void ChangeSelection()
        {
            if (SelectedCategory == null)
            {
                return;
            }

            // Toggles the check state.
            bool newState = true != SelectedCategory.CheckState;
            // Checked becomes false; false and null (mixed) both become true.
            SelectedCategory.SetCategoryState(newState);

            Clear.RaiseCanExecuteChanged();
        }

        private void ResetCheckState()
        {
            foreach (NodeViewModel node in Nodes)
            {
                // States are cleared silently, so nothing propagates while the stored states are
                // being restored.
                node.ClearAllSelection(false);
            }

            // Categories are matched by index. Any category without a stored counterpart, such as
            // one added in this session, stays unchecked.
            foreach (NodeModel nodeModel in Model.LoadAllNodes())
            {
                NodeViewModel currentNode = Nodes.FirstOrDefault(x => x.Model.Index.Equals(nodeModel.Index));
                foreach (CategoryViewModel category in currentNode.Categories)
                {
                    CategoryModel currentCategory = nodeModel.Categories.FirstOrDefault(x => category.Model.Index.Equals(x.Index));
                    if (currentCategory == null)
                    {
                        continue;
                    }
                    category.SetCategoryState(currentCategory.CheckState);
                }
            }
            // The summary node has index -1 and gets no stored states, so it is recomputed from
            // the restored real nodes.
            UpdateSummaryNode();
            Clear.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Example: first node indexes 0, 3, 7 give 8. With no categories _index is
        /// pre-incremented, so the -1 seed yields 0.
        /// </summary>
        private int GetNextIndex()
        {
            ObservableCollection<CategoryViewModel> categories = Nodes.FirstOrDefault()?.Categories;
            if (categories == null || categories.Count == 0)
            {
                return ++_index;
            }
            else
            {
                _index = categories.Max(x => x.Model.Index) + 1;
                return _index;
            }
        }

        private string SelectCategoryName(string title, string defaultName)
        {
            CategoryNameDialog dialog = new CategoryNameDialog();
            // The first node's names are passed so the dialog can reject duplicates; all nodes
            // hold the same names.
            List<string> categories = Nodes.FirstOrDefault()?.Categories.Select(x => x.Name).ToList();
            CategoryNameViewModel viewModel = new CategoryNameViewModel(title, defaultName, categories)
            {
                ActionCloseWindow = dialog.Close,
                ActionSetDialogResult = dialog.SetDialogResult
            };
            dialog.DataContext = viewModel;
            dialog.Owner = GetWindow();

            // ShowDialog returns null or false when not confirmed, and both give an empty name.
            if (true == dialog.ShowDialog())
            {
                return viewModel.CategoryName;
            }
            else
            {
                return string.Empty;
            }
        }

        private CategoryViewModel GetNextCategory()
        {
            // The neighbour is taken from the node that holds the selected category.
            var categories = Nodes.FirstOrDefault(x => x.Categories.Contains(SelectedCategory))?.Categories;
            if (categories == null)
            {
                return null;
            }

            // The next item is preferred, and the previous one is used when the selection is last.
            // With three items, position 2 gives 1 and position 0 gives 1; a single item gives -1,
            // so ElementAtOrDefault returns null.
            int index = categories.IndexOf(SelectedCategory);
            if (index >= categories.Count - 1)
            {
                index--;
            }
            else
            {
                index++;
            }
            return categories.ElementAtOrDefault(index);
        }

        /// <summary>
        /// Copies the first real node's indexes and names, unchecked. Index -1 makes IsSummary
        /// true, and the node is subscribed like the real ones.
        /// </summary>
        private void AddSummaryNode()
        {
            List<CategoryModel> summaryCategories = new List<CategoryModel>();
            foreach (var category in Nodes.FirstOrDefault().Categories)
            {
                summaryCategories.Add(new CategoryModel(category.Model.Index, category.Name, false));
            }
            NodeViewModel model = new NodeViewModel(new NodeModel(-1, Resources.SummaryCategoryName, summaryCategories));
            model.CategoriesChanged += OnCategoriesChanged;
            Nodes.Insert(0, model);
        }
        private void UpdateSummaryNode()
        {
            NodeViewModel summaryNode = Nodes.FirstOrDefault(x => x.IsSummary);
            if (summaryNode == null)
            {
                return;
            }

            // Real nodes' categories are grouped by index so each summary category can count its
            // checked copies.
            IEnumerable<IGrouping<int, CategoryViewModel>> allCategories =
                Nodes.Where(x => !x.IsSummary).SelectMany(x => x.Categories).GroupBy(y => y.Model.Index);
            foreach (CategoryViewModel cat in summaryNode.Categories)
            {
                // Every summary index must exist in some real node; otherwise FirstOrDefault
                // yields null and Count throws.
                int count = allCategories.FirstOrDefault(x => x.FirstOrDefault().Model.Index.Equals(cat.Model.Index)).Count(x => true == x.CheckState);

                bool? newState = false;
                // Nodes.Count - 1 is the number of real nodes. With three real nodes, three
                // checked gives true, one or two gives null (mixed), and zero gives false.
                if (count == Nodes.Count - 1)
                {
                    newState = true;
                }
                else if (count > 0)
                {
                    newState = null;
                }

                cat.SetCategoryState(newState);
            }
        }
        private IList<NodeModel> GetNodesWithoutSummaryNode()
        {
            return Nodes.Where(x => !x.IsSummary).Select(x => x.Model).ToList();
        }
    }
}
