/*
 * Exercises the WinForms helpers: a progress bar whose steps wrap past its maximum, selecting a
 * ListView item by index, an action queue that waits for a control's handle, and a component that
 * reports its own disposal. The deferred-action test runs its calls in a fixed order, checking
 * behaviour before the handle exists, after creation, and after disposal, and then checks two
 * threads queuing at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Shared.Controls;
using FTM.Shared.Controls.WinForm;
using FTM.Shared.Controls.WinFormsHelpers;
using Xunit;

namespace FTM.Shared.Controls.Tests
{
    public class WinFormsHelperTests
    {
        [Fact]
        public void RollingProgressBar_PerformStep_WrapsPastMaximum()
        {
            using (var bar = new RollingProgressBar { Maximum = 100, Value = 95, Step = 10 })
            {
                // 95 + 10 = 105 passes Maximum 100 by 5, so the bar should land on 5 rather than
                // stop at 100.
                bar.PerformStep();
                Assert.Equal(5, bar.Value);
            }
        }

        [Fact]
        public void SelectItemByIndex_SelectsAndFocuses_IgnoresOutOfRange()
        {
            using (var form = new Form())
            {
                var list = new ListView { View = View.List };
                list.Items.AddRange(new[] { new ListViewItem("a"), new ListViewItem("b"), new ListViewItem("c") });
                form.Controls.Add(list);
                // Showing the form creates the list's handle before selection and focus are
                // checked.
                form.Show();

                list.SelectItemByIndex(1);
                Assert.True(list.Items[1].Selected);
                Assert.Same(list.Items[1], list.FocusedItem);

                // Index 7 is past the three items, so selection and focus should stay on item 1.
                list.SelectItemByIndex(7);
                Assert.Single(list.SelectedIndices);
                Assert.Same(list.Items[1], list.FocusedItem);
            }
        }

        [Fact]
        public void ProcessWithDeferred_QueuesUntilHandleExists_ThenRunsInOrder()
        {
            var ran = new List<int>();
            var control = new Control();

            // The control has no handle yet, so each call returns false and its action waits
            // instead of running.
            Assert.False(UiActionHelper.ProcessWithDeferred(control, () => ran.Add(1)));
            Assert.False(UiActionHelper.ProcessWithDeferred(control, () => ran.Add(2)));
            Assert.Empty(ran);

            // Creating the handle runs the waiting actions in the order they were queued.
            control.CreateControl();
            Assert.Equal(new[] { 1, 2 }, ran);

            // Once the handle exists, the action runs at once and the call returns true.
            Assert.True(UiActionHelper.ProcessWithDeferred(control, () => ran.Add(3)));
            Assert.Equal(new[] { 1, 2, 3 }, ran);

            control.Dispose();
            // A disposed or null control returns false and its action never runs, so the count
            // stays at 3.
            Assert.False(UiActionHelper.ProcessWithDeferred(control, () => ran.Add(4)));
            Assert.False(UiActionHelper.ProcessWithDeferred(null, () => ran.Add(5)));
            Assert.Equal(3, ran.Count);

            // Two threads that queue for the same new control at once both have their action run.
            for (int i = 0; i < 1000; i++)
            {
                var fresh = new Control();
                int count = 0;
                // The barrier releases both threads together so their calls overlap, and 1000
                // rounds make a lost action likely to show up.
                var start = new Barrier(2);
                Action queueOne = () =>
                {
                    start.SignalAndWait();
                    UiActionHelper.ProcessWithDeferred(fresh, () => Interlocked.Increment(ref count));
                };
                // LongRunning gives each task its own thread, so neither task waits behind the
                // other at the barrier.
                Task.WaitAll(Task.Factory.StartNew(queueOne, TaskCreationOptions.LongRunning), Task.Factory.StartNew(queueOne, TaskCreationOptions.LongRunning));
                fresh.CreateControl();
                Assert.Equal(2, count);
                fresh.Dispose();
            }
        }

        [Fact]
        public void DisposerComponent_CallsBackWhenItsContainerIsDisposed()
        {
            // Null tells "callback never called" apart from a false argument.
            bool? disposing = null;
            var container = new Container();
            container.Add(new DisposerComponent(d => disposing = d));

            container.Dispose();

            Assert.True(disposing);

            // Without a callback only the constructor throws. The half-built component, whose
            // callback is unset, is still finalized, and that must not throw too, which would end
            // the program; the test host ignores a finalizer's exception, so its finalizer is run
            // here.
            Assert.Throws<ArgumentNullException>(() => new DisposerComponent(null));
            // This builds an instance without running its constructor, so its callback is unset,
            // as after the constructor throws.
            var halfBuilt = FormatterServices.GetUninitializedObject(typeof(DisposerComponent));
            // Calling Finalize directly lets any exception reach the test instead of being ignored
            // on the finalizer thread.
            typeof(Component).GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(halfBuilt, null);
            // Stops the collector from finalizing the same object a second time.
            GC.SuppressFinalize(halfBuilt);
        }
    }
}
