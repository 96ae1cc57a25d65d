/*
 * Tests WatermarkMediaPanelVm against two stubs. One serves as both the watermark manager and its
 * database and throws on every lookup by name; the other records sync calls and is registered in a
 * WorkItem's services. The names list is the default watermark followed by the "new" entry, and
 * index -1 selects nothing. The edit command fails on the lookup, yet suspend and resume must both
 * have been recorded, in that order.
 */
using System;
using System.Collections.Generic;
using FTM.Data.NextDB;
using FTM.Data.NextDB.Managers;
using FTM.Shared.Controls.WatermarkMediaPanel;
using Microsoft.Practices.CompositeUI;
using MyFamily.Shared;
using Xunit;

namespace FTM.Shared.Controls.Tests
{
    public class WatermarkMediaPanelTests
    {
        private sealed class Watermarks : IDbWatermarkManager, INextDB
        {
            public string DefaultWatermarkName => "Family tree 2026";
            public INextDB NextDB => this;
            public IDbWatermarkManager DbWatermarkManager => this;

            public WatermarkOptions GetWatermarkOptionsByName(string name) =>
                throw new InvalidOperationException("The watermark store is closed.");

            public void SaveWatermark(string name, WatermarkOptions options) { }
        }

        private sealed class Sync : IFileSyncJaltalorCloudServiceController
        {
            public readonly List<string> Calls = new List<string>();
            public void SuspendSync() => Calls.Add("suspend");
            public void ResumeSync() => Calls.Add("resume");
        }

        [Fact]
        public void Panel_ListsTheDefaultThenNew_AndPausesSyncAroundTheEditor()
        {
            var sync = new Sync();
            var workItem = new WorkItem();
            workItem.Services.Add<IFileSyncJaltalorCloudServiceController>(sync);
            var panel = new WatermarkMediaPanelVm(new Watermarks(), workItem, false) { MediaImagePath = "photo.png" };

            Assert.Equal(new[] { "Family tree 2026", GlobalStrings.NewWatermark }, panel.WatermarkNames);
            Assert.Equal("Family tree 2026", panel.SelectedWatermarkName);
            panel.SelectedWatermarkIndex = 1;
            Assert.Equal(GlobalStrings.NewWatermark, panel.SelectedWatermarkName);
            // An index of -1 gives a null name.
            panel.SelectedWatermarkIndex = -1;
            Assert.Null(panel.SelectedWatermarkName);

            Assert.ThrowsAny<Exception>(() => panel.CommandEditWatermark.Execute(null));
            // Sync was resumed even though the edit threw.
            Assert.Equal(new[] { "suspend", "resume" }, sync.Calls);
        }
    }
}
