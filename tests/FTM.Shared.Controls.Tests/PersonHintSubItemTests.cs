/*
 * Checks that a person's hint entry starts with one default count per hint provider and raises
 * Changed, carrying its row number, only when an update really changes a stored count. Repeated
 * values, a count of 0 for Ancestry and a provider outside the enum raise nothing, and the unknown
 * provider is not added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTM.Shared.Controls.Hints;
using FTM.Shared.Services;
using Xunit;

namespace FTM.Shared.Controls.Tests
{
    public class PersonHintSubItemTests
    {
        [Fact]
        public void Update_StoresNewValuesAndRaisesChangedWithTheRow()
        {
            // The constructor argument is the row number that every Changed event carries.
            var item = new PersonHintSubItem(7);
            var rows = new List<int>();
            item.Changed += (s, row) => rows.Add(row);

            Assert.Equal(Enum.GetValues(typeof(HintProvider)).Length, item.Hints.Count);
            // Every provider starts with the same HintCount.Default instance, not just an equal
            // value.
            Assert.All(item.Hints.Values, v => Assert.Same(HintCount.Default, v));

            item.Update(HintProvider.FamilySearch, new HintCount(3));
            Assert.Equal(new HintCount(3), item.Hints[HintProvider.FamilySearch]);
            Assert.Equal(new[] { 7 }, rows);

            item.Update(HintProvider.FamilySearch, new HintCount(3));
            item.Update(HintProvider.Ancestry, new HintCount(0));
            // A value outside the enum is ignored entirely, and no entry is added for it.
            item.Update((HintProvider)99, new HintCount(5));
            Assert.Equal(new[] { 7 }, rows);
            Assert.False(item.Hints.ContainsKey((HintProvider)99));
        }
    }
}
