/*
 * Tests ProgressThreadDialog through subclasses whose ThreadMain runs as the worker behind
 * ShowDialog(null). Each subclass finds its ProgressDialog through Application.OpenForms, keeps it
 * for the test to inspect afterwards, and reports progress with Update. One path closes with
 * CloseDialog(true) and must give WorkCompleted true. The other cancels and must give
 * WorkCompleted false with IsCancelling set.
 */
using System.Linq;
using System.Windows.Forms;
using FTM.Shared.Controls;
using Xunit;

namespace FTM.Shared.Controls.Tests
{
    public class ProgressThreadDialogTests
    {
        private class CountingWork : ProgressThreadDialog
        {
            public ProgressDialog Dialog;

            public CountingWork() : base("Counting {0}%", "step||Step:|", "file||File:|")
            {
            }

            protected override void ThreadMain()
            {
                try
                {
                    // Single picks the one open dialog that was built with a "step" label, and
                    // throws if there is none or more than one.
                    Dialog = Application.OpenForms.OfType<ProgressDialog>().Single(f => f.Controls.ContainsKey("step"));
                    Update(ProgressUpdateType.SetMaximum, 20, null, null);
                    // The text goes by index: 1 is the second label string, "file".
                    Update(ProgressUpdateType.SetText, 1, null, "b.txt");
                    Update(ProgressUpdateType.SetText, 0, "step", "Step 2");
                    // SetStep to 10, then Increment by 2, gives 12 of the maximum 20. The test
                    // expects that on the bar and 60 percent in the title.
                    Update(ProgressUpdateType.SetStep, 10, null, null);
                    Update(ProgressUpdateType.Increment, 2, null, null);
                }
                finally
                {
                    // In finally, so the dialog is closed on every way out of ThreadMain.
                    CloseDialog(true);
                }
            }
        }

        private class CancelledWork : ProgressThreadDialog
        {
            public CancelledWork() : base("Cancelled", false, 10)
            {
            }

            public ProgressDialog Dialog;

            protected override void ThreadMain()
            {
                // Made cancellable before the click, so the Cancel click is accepted.
                SetCancellable(true);
                Dialog = Application.OpenForms.OfType<ProgressDialog>().Single(f => f.Text == "Cancelled" && f.Visible);
                Dialog.Invoke(new MethodInvoker(() => ((Button)Dialog.CancelButton).PerformClick()));
                // ThreadMain returns only after the cancel has set CancelEvent.
                CancelEvent.WaitOne();
            }
        }

        [Fact]
        public void ThreadMain_RunsBehindTheDialog_AndUpdateReachesIt()
        {
            var work = new CountingWork();

            Assert.Equal(DialogResult.OK, work.ShowDialog(null));

            Assert.True(work.WorkCompleted);
            var bar = (ProgressBar)work.Dialog.Controls["progressBar"];
            Assert.Equal(20, bar.Maximum);
            Assert.Equal(12, bar.Value);
            Assert.Equal("Step 2", work.Dialog.Controls["step"].Text);
            Assert.Equal("b.txt", work.Dialog.Controls["file"].Text);
            Assert.Equal("Counting 60%", work.Dialog.Text);
            // The test kept a reference to the dialog, so it disposes of it itself.
            work.Dialog.Dispose();
        }

        [Fact]
        public void Cancel_GivesWorkNotCompleted()
        {
            var work = new CancelledWork();

            Assert.Equal(DialogResult.Cancel, work.ShowDialog(null));

            Assert.False(work.WorkCompleted);
            Assert.True(work.IsCancelling);
            work.Dialog.Dispose();
        }
    }
}
