/*
 * Keeps, for one list view sub-item, a hint count for every HintProvider value, and raises Changed
 * with the owning item's index when a count is replaced by a different one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FTM.Shared.Services;

namespace FTM.Shared.Controls.Hints
{
    public class PersonHintSubItem : ListViewItem.ListViewSubItem
    {
        private readonly int _itemIndex;

        public PersonHintSubItem(int itemIndex)
        {
            _itemIndex = itemIndex;
            // Seeds every enum value with HintCount.Default, so each provider has an entry from
            // the start.
            Hints = new ConcurrentDictionary<HintProvider, HintCount>(Enum.GetValues(typeof(HintProvider)).Cast<HintProvider>()
                .ToDictionary(x => x, x => HintCount.Default));
        }

        public IDictionary<HintProvider, HintCount> Hints { get; }

        public void Update(HintProvider hintProvider, HintCount newValue)
        {
            // No store and no event when the provider has no entry or the new value is the same
            // reference or equal to the old one.
            if (!Hints.TryGetValue(hintProvider, out var oldValue)
                || ReferenceEquals(oldValue, newValue)
                || (object)oldValue != null && oldValue.Equals(newValue))
            {
                return;
            }

            Hints[hintProvider] = newValue;
            Changed?.Invoke(this, _itemIndex);
        }

        public event EventHandler<int> Changed;
    }
}
