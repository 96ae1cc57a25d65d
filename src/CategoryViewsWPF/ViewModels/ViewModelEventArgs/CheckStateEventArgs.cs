/*
 * Event data for a category check-state change: the category index and the nullable states before
 * and after, set only by the constructor.
 */
namespace FTM.Shared.Controls.CategoryViewsWPF.ViewModels.ViewModelEventArgs
{
    using System;
    public class CheckStateEventArgs : EventArgs
    {
        public int Index { get; private set; }
        public bool? OldState { get; private set; }
        public bool? NewState { get; private set; }

        public CheckStateEventArgs(int index, bool? oldState, bool? newState)
        {
            Index = index;
            OldState = oldState;
            NewState = newState;
        }
    }
}
