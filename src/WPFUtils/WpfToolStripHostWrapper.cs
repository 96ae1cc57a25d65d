/*
 * Toolstrip counterpart of WpfHostWrapper: creates the TView, hosts it in the ElementHost wrapped
 * by the toolstrip item, and mirrors ViewModel into the view's DataContext.
 */
using System;
using System.Windows.Controls;

namespace FTM.Shared.Controls.WPFUtils
{
    public abstract class WpfToolStripHostWrapper<TView, TViewModel> : ToolStripWpfControlWrapper
        where TView : Control, new()
    {
        private TViewModel _viewModel;

        public TView View { get; protected set; }

        public TViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                _viewModel = value;
                if (View != null) View.DataContext = ViewModel;
            }
        }


        protected WpfToolStripHostWrapper()
        {
            View = Activator.CreateInstance<TView>();
            ElementHost.Child = View;
        }

        /// <summary>
        /// this() runs first, so View exists when the ViewModel setter assigns DataContext.
        /// </summary>
        protected WpfToolStripHostWrapper(TViewModel viewModel) : this()
        {
            ViewModel = viewModel;
        }
    }
}
