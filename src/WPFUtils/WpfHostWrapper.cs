/*
 * Creates a TView with its parameterless constructor, hosts it as the ElementHost child and keeps
 * its DataContext equal to ViewModel.
 */
using System;
using System.Windows.Controls;

namespace FTM.Shared.Controls.WPFUtils
{
    public abstract class WpfHostWrapper<TView, TViewModel> : WpfControlWrapper where TView : Control, new()
    {
        private TViewModel _viewModel;

        public TView View { get; protected set; }


        public TViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                // Assigning ViewModel updates the view's DataContext at once; a null View,
                // possible only through the protected setter, skips this step.
                if (View != null) View.DataContext = ViewModel;
            }
        }


        protected WpfHostWrapper()
        {
            View = Activator.CreateInstance<TView>();
            ElementHost.Child = View;
        }

        protected WpfHostWrapper(TViewModel viewModel) : this()
        {
            ViewModel = viewModel;
            View.DataContext = ViewModel;
        }
    }
}
