/*
 * Wraps a NodeModel and keeps its category view models and the model's categories in step.
 * AddCategory and RemoveCategory update both and attach or detach the StateChanged handler;
 * RenameCategory finds its target by index. Each child StateChanged is re-raised as
 * CategoriesChanged with the ChangedState action. A node with a negative Index is the summary
 * node.
 */
namespace FTM.Shared.Controls.CategoryViewsWPF.ViewModels
{
    using FTM.Shared.Controls.CategoryViewsWPF.Models;
    using FTM.Shared.ViewModels;
    using System;
    using System.Collections.ObjectModel;
    using FTM.Shared.Controls.CategoryViewsWPF.ViewModels.ViewModelEventArgs;
    using System.Linq;
    using FTM.Shared.Controls.CategoryViewsWPF.TypesAndDTO;

    public class NodeViewModel : ViewModelBase
    {
        public NodeViewModel(NodeModel model)
        {
            Model = model;
            InitCategories();
        }

        public string Name
        {
            get { return Model.Name; }
        }

        public bool IsSummary
        {
            get { return Model.Index < 0; }
        }

        public NodeModel Model { get; private set; }
        /// <summary>
        /// The collection is given an ordinal name comparison. Uppercase has lower code points, so
        /// "Zoo" comes before "apple".
        /// </summary>
        public ObservableCollection<CategoryViewModel> Categories { get; set; }
            = new SortedObservableCollection<CategoryViewModel>(CategoryNameComparisonAsc);

        public CategoryViewModel AddCategory(CategoryModel model)
        {
            CategoryViewModel viewModel = new CategoryViewModel(model);
            viewModel.StateChanged += OnCategoryStateChanged;
            Categories.Add(viewModel);
            Model.AddCategory(viewModel.Model);

            return viewModel;
        }

        public void RemoveCategory(CategoryModel model)
        {
            if (model == null)
            {
                return;
            }
            // The lookup is by Index, not by reference, because each node holds its own
            // CategoryModel instances with shared indexes.
            CategoryViewModel viewModel = Categories.FirstOrDefault(x => x.Model.Index.Equals(model.Index));
            if (viewModel == null)
            {
                return;
            }

            viewModel.StateChanged -= OnCategoryStateChanged;
            Categories.Remove(viewModel);
            Model.RemoveCategory(viewModel.Model);
        }

        public void RenameCategory(CategoryModel model, string newName)
        {
            if (model == null)
            {
                return;
            }
            // A missing model or index leaves the node unchanged.
            CategoryViewModel viewModel = Categories.FirstOrDefault(x => x.Model.Index.Equals(model.Index));
            if (viewModel == null)
            {
                return;
            }

            viewModel.Name = newName;
        }

        private void InitCategories()
        {
            foreach (CategoryModel item in Model.Categories)
            {
                AddCategory(item);
            }
        }

        /// <summary>
        /// With raiseStateChanged true, each category goes through the CheckState setter and fires
        /// StateChanged; with false, SetCategoryState changes states silently.
        /// </summary>
        public void ClearAllSelection(bool raiseStateChanged = true)
        {
            foreach (CategoryViewModel category in Categories)
            {
                if (raiseStateChanged)
                {
                    category.CheckState = false;
                }
                else
                {
                    category.SetCategoryState(false);
                }
            }
        }

        private void OnCategoryStateChanged(object sender, CheckStateEventArgs args)
        {
            // Sender is always a CategoryViewModel, because this handler is attached only in
            // AddCategory.
            CategoryModel category = (sender as CategoryViewModel).Model;
            CategoriesChanged?.Invoke(this, new CategoriesChangedEventArgs(ActionTypes.ChangedState, category, args));
        }

        public event EventHandler<CategoriesChangedEventArgs> CategoriesChanged;

        private static int CategoryNameComparisonAsc(CategoryViewModel vm1, CategoryViewModel vm2)
        {
            return string.CompareOrdinal(vm1.Name, vm2.Name);
        }
    }
}
