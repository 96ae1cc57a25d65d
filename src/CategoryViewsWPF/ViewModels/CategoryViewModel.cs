/*
 * Wraps a CategoryModel for binding, reading and writing Name and CheckState straight through to
 * the model. The CheckState setter raises StateChanged with the index and the old and new states.
 * SetCategoryState changes the state silently, which bulk updates use to avoid propagation. The
 * Name setter raises NameChanged.
 */
namespace FTM.Shared.Controls.CategoryViewsWPF.ViewModels
{
    using FTM.Shared.Controls.CategoryViewsWPF.Models;
    using FTM.Shared.ViewModels;
    using FTM.Shared.Controls.CategoryViewsWPF.ViewModels.ViewModelEventArgs;
    using System;
    
    public class CategoryViewModel : ViewModelBase
    {
        public CategoryModel Model { get; private set; }

        /// <summary>
        /// The setters write the model's own values back to it. No handlers are attached yet, so
        /// the events reach nobody.
        /// </summary>
        public CategoryViewModel(CategoryModel model)
        {
            Model = model;
            Name = model.Name;
            CheckState = model.CheckState;
        }

        public string Name
        {
            get { return Model.Name; }
            set
            {
                Model.Name = value;
                RaisePropertyChanged("Name");
                NameChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool? CheckState
        {
            get { return Model.CheckState; }
            set
            {
                bool? oldState = Model.CheckState;
                Model.CheckState = value;
                RaisePropertyChanged("CheckState");
                StateChanged?.Invoke(this, new CheckStateEventArgs(Model.Index, oldState, value));
            }
        }

        public void SetCategoryState(bool? checkState)
        {
            Model.CheckState = checkState;
            RaisePropertyChanged("CheckState");
        }

        public event EventHandler<CheckStateEventArgs> StateChanged;
        public event EventHandler NameChanged;
    }
}
