using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace FTM.Shared.ViewModels
{
    /// <summary>
    /// An observable collection that keeps its items in the order of its comparison, also when an
    /// item's properties change.
    /// </summary>
    public class SortedObservableCollection<T> : ObservableCollection<T>
    {
        private readonly Comparison<T> _comparison;

        public SortedObservableCollection(Comparison<T> comparison)
        {
            _comparison = comparison;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(SortedIndex(item, -1), item);
            if (item is INotifyPropertyChanged changing)
            {
                changing.PropertyChanged += OnItemPropertyChanged;
            }
        }

        protected override void RemoveItem(int index)
        {
            if (this[index] is INotifyPropertyChanged changing)
            {
                changing.PropertyChanged -= OnItemPropertyChanged;
            }
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
            {
                if (item is INotifyPropertyChanged changing)
                {
                    changing.PropertyChanged -= OnItemPropertyChanged;
                }
            }
            base.ClearItems();
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            int index = IndexOf((T)sender);
            int sorted = SortedIndex((T)sender, index);
            if (sorted != index)
            {
                MoveItem(index, sorted);
            }
        }

        /// <summary>
        /// Where the item belongs among the other items (the one at skip left out): after every
        /// item that does not sort after it.
        /// </summary>
        private int SortedIndex(T item, int skip)
        {
            int position = 0;
            for (int i = 0; i < Count; i++)
            {
                if (i != skip && _comparison(this[i], item) <= 0)
                {
                    position++;
                }
            }
            return position;
        }
    }
}
