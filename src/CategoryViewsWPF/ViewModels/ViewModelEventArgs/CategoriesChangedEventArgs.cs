/*
 * Adds the action kind and the affected CategoryModel to a check-state change. The constructor
 * copies the index and the old and new states from the CheckStateEventArgs it wraps.
 */
namespace FTM.Shared.Controls.CategoryViewsWPF.ViewModels.ViewModelEventArgs
{
    using FTM.Shared.Controls.CategoryViewsWPF.Models;
    using FTM.Shared.Controls.CategoryViewsWPF.TypesAndDTO;
    using System;

    public class CategoriesChangedEventArgs : CheckStateEventArgs
    {
        public ActionTypes Action { get; private set; }
        public CategoryModel Model { get; private set; }

        public CategoriesChangedEventArgs(ActionTypes action, CategoryModel model, CheckStateEventArgs e) 
            : base(e.Index, e.OldState, e.NewState)
        {
            Action = action;
            Model = model;
        }
    }
}
