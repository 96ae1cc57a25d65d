/*
 * Drives a real modal ProgressDialog end to end. Most tests give the dialog a worker thread or an
 * unstarted task, which the dialog starts as it loads. The worker waits on InitEvent where the
 * test needs it, reports progress through the dialog's methods, and then closes the dialog by
 * setting DialogResult through Invoke. ShowDialog blocks the test thread until that happens, so
 * the assertions afterwards see the state the worker left behind. The layout and percentage tests
 * pass a null thread and call the methods directly, without showing the dialog at all. Parallel
 * runs are turned off for the whole assembly, because the ProgressThreadDialog tests find their
 * dialogs through Application.OpenForms and would also see forms opened by other tests.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FTM.Shared.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FTM.Shared.Controls.Tests
{
    public class ProgressDialogTests
    {
        /// <summary>
        /// Runs the action synchronously on the thread that owns the control. The worker uses this
        /// for anything that touches controls directly, such as setting DialogResult or clicking a
        /// button.
        /// </summary>
        private static void OnUi(Control control, Action action)
        {
            control.Invoke(action);
        }

        [Fact]
        public void ShowDialog_StartsThreadOnLoad_AndWorkerUpdatesReachTheDialog()
        {
            // Declared before the lambda so the worker captures the variable itself. The using
            // statement assigns it before ShowDialog starts the thread.
            ProgressDialog dlg = null;
            var thread = new Thread(() =>
            {
                // Waits for the dialog's InitEvent before sending any update.
                dlg.InitEvent.WaitOne();
                dlg.SetRange(0, 10);
                // The expected label text doubles the ampersand, so the label shows it literally
                // instead of treating it as a mnemonic marker.
                dlg.SetText(0, "Copying A&B");
                dlg.SetText("file", "c.txt");
                // Trace against the range 0 to 10: position 4, plus 2 is 6, and StepTo moves to 9.
                // The asserts below then expect 9 on both the bar and Position, and 90 in the
                // title.
                dlg.SetPosition(4);
                dlg.Increment(2);
                dlg.StepTo(9);
                OnUi(dlg, () => dlg.DialogResult = DialogResult.OK);
            });
            // Each label string is pipe separated: name, format, caption, text. "step" has an
            // empty format, the caption "Step:" and no initial text.
            using (dlg = new ProgressDialog("Copy {0}%", false, 10, thread, "step||Step:|", "file|p|File:|"))
            {
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());

                Assert.Equal(9, ((ProgressBar)dlg.Controls["progressBar"]).Value);
                Assert.Equal(9, dlg.Position);
                Assert.Equal("Copying A&&B", dlg.Controls["step"].Text);
                Assert.Equal("c.txt", dlg.Controls["file"].Text);
                Assert.Equal("Copy 90%", dlg.Text);
            }
        }

        [Fact]
        public void ShowDialog_StartsUnstartedTaskOnLoad()
        {
            ProgressDialog dlg = null;
            // Created but not started; the dialog must start it, or ShowDialog would never return.
            var task = new Task(() =>
            {
                // With a maximum of 100, one step moves the position to 10, which the percentage
                // label below shows as "10 percent".
                dlg.PerformStep();
                OnUi(dlg, () => dlg.DialogResult = DialogResult.OK);
            });
            // The "%" format makes this a percentage label, so the percent is written into its
            // "{0}" text instead of into the title.
            using (dlg = new ProgressDialog("Task", false, 100, task, "pct|%||{0} percent"))
            {
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                // The dialog may close before the task's last call returns.
                Assert.True(task.Wait(5000));
                Assert.Equal("10 percent", dlg.Controls["pct"].Text);
            }
        }

        [Fact]
        public void Estimating_ShowsElapsedAndEstimatedTime()
        {
            ProgressDialog dlg = null;
            string elapsed = null, estimated = null;
            var thread = new Thread(() =>
            {
                dlg.InitEvent.WaitOne();
                dlg.SetPosition(50);
                // Sleeps past one whole second at half way, so both the elapsed and the estimated
                // times should read between one and nine seconds.
                Thread.Sleep(1600);
                OnUi(dlg, () =>
                {
                    // Both time labels carry the name "Elapsed". Control order decides which is
                    // which: the first holds the elapsed time, the second the estimate.
                    var timeLabels = dlg.Controls.OfType<Label>().Where(l => l.Name == "Elapsed").ToList();
                    elapsed = timeLabels[0].Text;
                    estimated = timeLabels[1].Text;
                    dlg.DialogResult = DialogResult.OK;
                });
            });
            using (dlg = new ProgressDialog("Estimating", true, 100, thread))
            {
                dlg.ShowDialog();
            }
            // Checked after the dialog is disposed; the strings were copied on the UI thread while
            // the labels still existed.
            Assert.Matches(@"^Elapsed time: 00:00:0[1-9]$", elapsed);
            Assert.Matches(@"^Estimated time: 00:00:0[1-9]$", estimated);
        }

        [Fact]
        public void Cancel_IsRefusedUntilCancellable_ThenRaisesCanceled()
        {
            ProgressDialog dlg = null;
            // Each flag starts at the opposite of its expected value, so an assert fails if the
            // read on the UI thread never happens.
            bool openAfterFirstClick = false, cancellingAfterFirstClick = true;
            int canceled = 0, handlerRuns = 0;
            var thread = new Thread(() =>
            {
                dlg.InitEvent.WaitOne();
                // The first click comes while the dialog is not cancellable. The dialog must stay
                // open and IsCancelling must stay false, yet the async handler still runs.
                OnUi(dlg, () => ((Button)dlg.CancelButton).PerformClick());
                OnUi(dlg, () =>
                {
                    openAfterFirstClick = dlg.Visible;
                    cancellingAfterFirstClick = dlg.IsCancelling;
                });
                // Called straight from the worker thread, not through OnUi.
                dlg.SetCancellable(true);
                OnUi(dlg, () => ((Button)dlg.CancelButton).PerformClick());
            });
            using (dlg = new ProgressDialog("Cancel", false, 10, thread))
            {
                dlg.Canceled += (s, e) => canceled++;
                dlg.SetCancelButtonAsyncHandler(() => { handlerRuns++; return Task.CompletedTask; });

                Assert.Equal(DialogResult.Cancel, dlg.ShowDialog());

                Assert.True(openAfterFirstClick);
                Assert.False(cancellingAfterFirstClick);
                Assert.True(dlg.IsCancelling);
                Assert.Equal(1, canceled);
                // Two handler runs, one per click, but only a single Canceled event, from the
                // accepted click.
                Assert.Equal(2, handlerRuns);
                // A timeout of zero tests whether CancelEvent is set without blocking.
                Assert.True(dlg.CancelEvent.WaitOne(0));
            }
        }

        [Fact]
        public void AdditionalButton_ClosesWithTheHandlersResult()
        {
            ProgressDialog dlg = null;
            Button extra = null;
            var thread = new Thread(() =>
            {
                dlg.InitEvent.WaitOne();
                OnUi(dlg, () => extra.PerformClick());
            });
            using (dlg = new ProgressDialog("Extra", false, 10, thread))
            {
                // Registered before showing. The handler's async result, Ignore, becomes the
                // result of ShowDialog.
                dlg.ShowAditionalButton("Skip", async () => { await Task.Delay(10); return DialogResult.Ignore; });
                // The control name is looked up exactly as the dialog spells it.
                extra = (Button)dlg.Controls["additinalButton"];
                Assert.True(extra.Enabled);
                // The extra button must sit wholly to the left of the Cancel button.
                Assert.True(extra.Right < ((Button)dlg.CancelButton).Left);

                Assert.Equal(DialogResult.Ignore, dlg.ShowDialog());
            }
        }

        [Fact]
        public void UpdateTextTimer_AppliesOnlyTheLatestTextPerName()
        {
            ProgressDialog dlg = null;
            string before = null, shown = null;
            var thread = new Thread(() =>
            {
                dlg.InitEvent.WaitOne();
                dlg.SetText("file", "a.txt");
                dlg.SetText("file", "b.txt");
                // Read straight after two SetText calls: with the timer running the label is still
                // empty, so SetText only queues the text.
                OnUi(dlg, () => before = dlg.Controls["file"].Text);
                // Gives the timer time to run. After that only the latest queued text, "b.txt",
                // should appear.
                Thread.Sleep(300);
                OnUi(dlg, () =>
                {
                    shown = dlg.Controls["file"].Text;
                    // The timer is stopped before the dialog closes.
                    dlg.StopUpdateTextTimer();
                    dlg.DialogResult = DialogResult.OK;
                });
            });
            // The label string has only a name and an empty format, so there is no caption and the
            // text starts empty.
            using (dlg = new ProgressDialog("Timer", false, 10, thread, "file||"))
            {
                dlg.StartUpdateTextTimer();
                dlg.ShowDialog();
            }
            Assert.Equal("", before);
            Assert.Equal("b.txt", shown);
        }

        /// <summary>
        /// Renders the label to a bitmap and counts the pixels whose color differs from BackColor.
        /// Zero means nothing at all was drawn.
        /// </summary>
        private static int InkPixels(Control label)
        {
            using (var bitmap = new Bitmap(label.Width, label.Height))
            {
                label.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                int ink = 0;
                for (int x = 0; x < bitmap.Width; x++)
                {
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        ink += bitmap.GetPixel(x, y).ToArgb() == label.BackColor.ToArgb() ? 0 : 1;
                    }
                }
                return ink;
            }
        }

        [Fact]
        public void LabelStrings_BuildLabelsFromNameFormatCaptionAndText()
        {
            // The cast picks the Thread overload with no worker; the dialog is only built, not
            // shown. "n|y" gives just a name and a format.
            using (var dlg = new ProgressDialog("T", false, 100, (Thread)null, "path|p+r|Path:|C:\\x", "plain||", "n|y"))
            {
                var path = dlg.Controls["path"];
                Assert.IsType<PathLabel>(path);
                // The format "p+r" yields a PathLabel aligned TopRight.
                Assert.Equal(ContentAlignment.TopRight, ((Label)path).TextAlign);
                Assert.Equal("C:\\x", path.Text);
                // A captioned row puts its caption at x 13 and its value at x 90. Rows start at y
                // 16 and are 22 pixels apart: 16, 38, 60.
                Assert.Equal(new Point(90, 16), path.Location);
                Assert.Equal("Path:", dlg.Controls["pathLabel"].Text);
                Assert.Equal(new Point(13, 16), dlg.Controls["pathLabel"].Location);
                Assert.NotEqual(0, InkPixels(path));
                path.Text = "";
                // A PathLabel with empty text draws nothing at all.
                Assert.Equal(0, InkPixels(path));

                var plain = dlg.Controls["plain"];
                Assert.IsNotType<PathLabel>(plain);
                // A row without a caption has no caption label, and its value spans from x 13 with
                // width 389.
                Assert.Equal(new Rectangle(13, 38, 389, 15), plain.Bounds);
                Assert.Equal("", plain.Text);
                Assert.Null(dlg.Controls["plainLabel"]);

                Assert.Equal(60, dlg.Controls["n"].Top);
                // The bar sits 25 pixels below the third row, which is at 60.
                Assert.Equal(85, dlg.Controls["progressBar"].Top);
            }
        }

        [Fact]
        public void Percentage_GoesToTheTitleOrTheLabel()
        {
            using (var dlg = new ProgressDialog("Saving {0}%", false, 8, (Thread)null))
            {
                dlg.SetPosition(3);
                // Position 3 of 8 is 37.5 percent, shown as 37, so the fraction is dropped.
                Assert.Equal("Saving 37%", dlg.Text);
                // Index -1 replaces the title format, and the percent is filled into the new
                // format.
                dlg.SetText(-1, "Now {0}");
                Assert.Equal("Now 37", dlg.Text);
            }
            using (var dlg = new ProgressDialog("Saving {0}%", false, 8, (Thread)null, "pct|%||{0}%"))
            {
                dlg.SetPosition(4);
                // With a percentage label present the title keeps its "{0}" unformatted.
                Assert.Equal("Saving {0}%", dlg.Text);
                Assert.Equal("50%", dlg.Controls["pct"].Text);
                // A new format set on the percentage label is filled with the current percent at
                // once.
                dlg.SetText("pct", "{0} of 100");
                Assert.Equal("50 of 100", dlg.Controls["pct"].Text);
            }
            using (var dlg = new ProgressDialog("Saving", true, 8, (Thread)null))
            {
                dlg.SetPosition(4);
                Assert.Equal("Saving", dlg.Text);
            }
        }

        [Fact]
        public void SetPositionAndStepTo_MoveTheBarOnlyPastTheirStepBackwardsOrAtTheEnd()
        {
            using (var dlg = new ProgressDialog("T", false, 1000, (Thread)null))
            {
                var bar = (ProgressBar)dlg.Controls["progressBar"];
                dlg.SetPosition(5);
                // A move of 5 from the bar's 0 leaves the bar still, though Position records 5.
                Assert.Equal(0, bar.Value);
                Assert.Equal(5, dlg.Position);
                dlg.SetPosition(20);
                Assert.Equal(20, bar.Value);
                // A move of 5 forward from 20 is again too small to move the bar. Moving backwards
                // to 10, and reaching the maximum of 1000, both move it.
                dlg.SetPosition(25);
                Assert.Equal(20, bar.Value);
                dlg.SetPosition(10);
                Assert.Equal(10, bar.Value);
                dlg.SetPosition(1000);
                Assert.Equal(1000, bar.Value);

                // StepTo follows the same rule: a step back from 1000 and the step to the end both
                // move the bar.
                dlg.StepTo(990);
                Assert.Equal(990, bar.Value);
                dlg.StepTo(1000);
                Assert.Equal(1000, bar.Value);
                // In the new range 0 to 100, the step to 5 is backwards from the old value and
                // moves the bar.
                dlg.SetRange(0, 100);
                dlg.StepTo(5);
                Assert.Equal(5, bar.Value);
            }
        }
    }
}
