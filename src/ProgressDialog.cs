/*
 * Shows a modal Windows Forms progress window while work runs on a separate thread or task, which
 * OnLoad starts once the form has loaded. The worker reports progress through the public
 * IProgressCallback methods. These record the position, skip bar updates that are too small to
 * matter, and marshal the rest to the UI thread with Invoke or BeginInvoke. The Do* methods then
 * clamp or apply the value, refresh the percentage text and pump messages. Closing the form sets
 * cancelEvent, which the worker sees through IsCancelling or CancelEvent. With estimateTime, a
 * background loop updates the elapsed and estimated time labels once a second.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
    /// <summary>
    /// Displays progress for long running tasks that are performed
    /// in synchronous mode.
    /// </summary>
    /// <remarks>
    /// Progress may be determinate or indeterminate.
    /// </remarks>
    [ToolboxItem(false)]
    public class ProgressDialog : Form, IProgressCallback
    {
        /// <summary>
        /// These are instance fields because the constructor widens the layout when estimateTime is
        /// set: width becomes 450 and LABEL_WIDTH 450 / 5 = 90.
        /// </summary>
        private int CLIENT_WIDTH = 415;
        private int LABEL_WIDTH = 70;
        private int LABEL_HEIGHT = 15;
        private int LABEL_GAP = 7;

        /// <summary>
        /// labels holds the optional captions drawn left of textLabels at the same index. The array
        /// is only created when some spec has a caption, and entries stay null for specs without
        /// one.
        /// </summary>
        private Label[] labels;
        private Label[] textLabels;
        private ProgressBar progressBar;
        private Label lblElapsed;
        private Label lblRemaining;
        private DateTime startTime;
        private DateTime estimateStartTime;
        private int estStartPoint;
        private TimeSpan restartTimeSpan = new TimeSpan(0);
        private int step = 1;
        private Button cancelButton;

        private Task task;
        private Thread thread;
        private object threadParam;
        private bool needsParam;
        private Label updateLabel;
        private string updateText;
        private bool estimateTime;
        /// <summary>
        /// The starting value of -100 is far enough below 0 that StepTo's distance test lets the
        /// first call through.
        /// </summary>
        private int lastUpdateValue = -100;
        private bool isCancelling;
        private int position;
        private int rangeFrom;
        private int rangeTo = 100;

        /// <summary>
        /// cancelEvent is set by OnClosing on every close that goes ahead, including an OK close.
        /// It is never reset in this class, so IsCancelling latches once the event is set.
        /// </summary>
        protected ManualResetEvent cancelEvent = new ManualResetEvent(false);
        private ManualResetEvent initEvent = new ManualResetEvent(false);

        private Task _updateElapsedTimeTask;
        private CancellationTokenSource _cts;

        private Button additionalActionButton;
        private Func<Task<DialogResult?>> additionalActionButtonHandler;

        private Func<Task> cancelButtonHandler;

        /// <summary>
        /// lastPosition is the last value SetPosition pushed to the bar. StepTo keeps its own
        /// separate mark, lastUpdateValue.
        /// </summary>
        private int lastPosition;
        /// <summary>
        /// Each label spec has the form name|flags|caption|text. For example, "file|%|File:|Done
        /// {0}%" gives a label named file with the caption "File:". Because it has the % flag, its
        /// text is used as the percentage format. In the flags, p selects a PathLabel, + moves this
        /// row down 3 px and y adds 3 px below the last row. l, c and r set the alignment.
        /// </summary>
        public ProgressDialog(string titleText, bool estimateTime, int maximum, bool needsParam, object threadParam, Thread thread,
            params string[] labelStrings)
        {
            this.thread = thread;
            this.threadParam = threadParam;
            this.needsParam = needsParam;
           
            this.estimateTime = estimateTime;

            SuspendLayout();

            int widgetNum = 0;
            estStartPoint = 0;
            int yNext = 13, yGap = 0;
            // Both clocks start now. RestartEstimatedTime later moves only estimateStartTime, so
            // the elapsed display keeps counting from the real start.
            startTime = estimateStartTime = DateTime.Now;

            if(estimateTime)
            {
                CLIENT_WIDTH = 450;
                LABEL_WIDTH = CLIENT_WIDTH / 5;
            }

            if(labelStrings != null && labelStrings.Length > 0)
            {
                textLabels = new Label[labelStrings.Length];
                for (int i = 0; i < labelStrings.Length; i++)
                {
                    // Parts missing from a spec fall back to empty strings, so "name" alone makes
                    // a full-width empty label with no flags.
                    var lblArg = labelStrings[i].Split(new[] { '|' });
                    string lblFormat = lblArg.Length >= 2 ? lblArg[1] : "";
                    textLabels[i] = lblFormat.IndexOf('p') >= 0 ? new PathLabel() : new Label();
                    textLabels[i].AutoSize = false;
                    textLabels[i].CausesValidation = false;
                    textLabels[i].TabIndex = widgetNum++;
                    textLabels[i].Name = lblArg.Length >= 1 ? lblArg[0] : "textLabel" + i.ToString();

                    textLabels[i].TextAlign = ContentAlignment.TopLeft;

                    foreach (char c in lblFormat)
                    {
                        switch (c)
                        {
                            case '%':
                                updateLabel = textLabels[i];
                                break;
                            case '+':
                                // LABEL_GAP / 2 is 3 in integer math. The shift applies to this
                                // row and to every control placed after it.
                                yNext += LABEL_GAP / 2;
                                break;
                            case 'l':
                                textLabels[i].TextAlign = ContentAlignment.TopLeft;
                                break;
                            case 'c':
                                textLabels[i].TextAlign = ContentAlignment.TopCenter;
                                break;
                            case 'r':
                                textLabels[i].TextAlign = ContentAlignment.TopRight;
                                break;
                            case 'y':
                                // The y gaps add up across all specs and are applied once, after
                                // the last row.
                                yGap += LABEL_GAP / 2;
                                break;
                        }
                    }

                    textLabels[i].Text = lblArg.Length >= 4 ? lblArg[3] : "";
                    Controls.Add(textLabels[i]);

                    string dlgLblArg = lblArg.Length >= 3 ? lblArg[2] : "";
                    // A label without a caption spans the client width minus 13 px margins on both
                    // sides. With a caption it starts after the caption column. For example, width
                    // 415 and LABEL_WIDTH 70 give x = 90 and width 415 - 33 - 70 = 312. OnLoad
                    // later realigns these labels to the widest caption.
                    if(dlgLblArg.Length == 0)
                    {
                        textLabels[i].Location = new Point(13, yNext);
                        textLabels[i].Size = new Size(CLIENT_WIDTH - 26, LABEL_HEIGHT);
                    }
                    else
                    {
                        textLabels[i].Location = new Point(13 + LABEL_WIDTH + LABEL_GAP, yNext);
                        textLabels[i].Size = new Size(CLIENT_WIDTH - 33 - LABEL_WIDTH, LABEL_HEIGHT);

                        if (labels == null)
                        {
                            labels = new Label[labelStrings.Length];
                        }

                        labels[i] = new Label();
                        labels[i].AutoSize = true;
                        labels[i].CausesValidation = false;
                        labels[i].TabIndex = widgetNum++;
                        labels[i].Name = textLabels[i].Name + "Label";
                        labels[i].TextAlign = ContentAlignment.TopLeft;
                        labels[i].Location = new Point(13, yNext);
                        labels[i].Size = new Size(LABEL_WIDTH, LABEL_HEIGHT);
                        labels[i].Text = dlgLblArg;
                        Controls.Add(labels[i]);
                    }

                    // Each row advances by LABEL_HEIGHT + LABEL_GAP = 22 px.
                    yNext += LABEL_HEIGHT + LABEL_GAP;
                }
                yNext += yGap;
            }

            #region Progress Bar

            // The bar is always a RollingProgressBar, which is what lets DoPerformStep cast it.
            progressBar = new RollingProgressBar();
            progressBar.Location = new Point(13, yNext);
            progressBar.Size = new Size(CLIENT_WIDTH - 26, 23);
            // The bar only takes a positive maximum. rangeTo takes the value as given and serves
            // as the end point for the throttling in StepTo and SetPosition and for the
            // elapsed-time loop.
            if(maximum > 0)
            {
                progressBar.Maximum = maximum;
            }
            rangeTo = maximum;
            progressBar.Name = "progressBar";
            progressBar.TabIndex = widgetNum++;

            #endregion

            if(estimateTime)
            {
                // create elapsed time label
                lblElapsed = new Label();
                // The time labels sit 28 px below the bar's top, which is 5 px under the 23 px
                // bar. The elapsed label fills the left half and the remaining label the right
                // half.
                lblElapsed.Location = new Point(13, yNext + 28);
                lblElapsed.Size = new Size(CLIENT_WIDTH/2 - 26, 15);
                lblElapsed.Name = "Elapsed";
                lblElapsed.TabIndex = widgetNum++;
                lblElapsed.Text = GlobalStrings.ProgressBarElapsedTime;

                // create remaining time label
                lblRemaining = new Label();
                lblRemaining.Location = new Point(CLIENT_WIDTH/2 + 13, yNext + 28);
                lblRemaining.Size = new Size(CLIENT_WIDTH/2 - 26, 15);
                lblRemaining.Name = "Elapsed";
                lblRemaining.TabIndex = widgetNum++;
                lblRemaining.TextAlign = ContentAlignment.MiddleRight;
            }

            #region Cancel Button

            cancelButton = new Button();
            cancelButton.Cursor = Cursors.Arrow;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Enabled = true;
            cancelButton.Text = GlobalStrings.Cancel;
            if(lblElapsed != null)
            {
                // The button is centred horizontally and pushed down past the time-label row when
                // that row exists.
                cancelButton.Location = new Point((CLIENT_WIDTH - cancelButton.Width) / 2, progressBar.Bottom + 26 + 15);
            }
            else
            {
                cancelButton.Location = new Point((CLIENT_WIDTH - cancelButton.Width) / 2, progressBar.Bottom + 13);
            }
            cancelButton.Name = "cancelButton";
            cancelButton.TabIndex = widgetNum++;
            cancelButton.Click += CancelButton_Click;
            // Assigning the form's CancelButton makes Escape click it. The button's
            // DialogResult.Cancel closes the modal form, which routes through OnClosing.
            CancelButton = cancelButton;
            #endregion

            #region Additional Button

            // This button stays hidden and disabled until ShowAditionalButton supplies its text
            // and handler.
            additionalActionButton = new Button();
            additionalActionButton.Cursor = Cursors.Arrow;
            additionalActionButton.Visible = false;
            additionalActionButton.Enabled = false;
            additionalActionButton.Name = "additinalButton";
            additionalActionButton.TabIndex = widgetNum++;
            additionalActionButton.Click += AdditionalActionButton_Click;
            if (lblElapsed != null)
            {
                additionalActionButton.Location = new Point(0,  progressBar.Bottom + 26 + 15);
            }
            else
            {
                additionalActionButton.Location = new Point(0, progressBar.Bottom + 13);
            }
            #endregion

            // ProgressDialog
            AutoScaleDimensions = new SizeF(6, 13);
            // The client height ends 13 px below the cancel button.
            ClientSize = new Size(CLIENT_WIDTH, cancelButton.Bottom + 13);
            Controls.Add(progressBar);
            if (lblElapsed != null)
            {
                Controls.Add(lblElapsed);
            }
            if (lblRemaining != null)
            {
                Controls.Add(lblRemaining);
            }
            Controls.Add(cancelButton);
            Controls.Add(additionalActionButton);

            Cursor = Cursors.WaitCursor;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            Name = "ProgressDialog";
            Font = new Font("Tahoma", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
            StartPosition = FormStartPosition.CenterScreen;

            // When no label has the % flag and the title contains {0}, the title becomes the
            // percentage format. Text is then left unset here, and DoUpdate fills the title on the
            // next progress update.
            if (updateLabel == null && titleText.Contains("{0}"))
            {
                updateText = titleText;
            }
            else
            {
                Text = titleText;
            }

            // The % label's initial text becomes the format, and DoUpdate writes it straight back
            // with the current percentage filled in.
            if (updateLabel != null)
            {
                updateText = updateLabel.Text;
                DoUpdate();
            }

            ResumeLayout(false);

            if (estimateTime)
            {
                _cts = new CancellationTokenSource();

                // The loop runs until the position reaches rangeTo or OnClosing cancels _cts.
                _updateElapsedTimeTask = Task.Run(() => { UpdateElapsedTimeThread(_cts.Token); }, _cts.Token);
            }
        }
        public ProgressDialog(string titleText, bool estimateTime, int maximum, Thread thread, params string[] labelStrings)
            : this(titleText, estimateTime, maximum, false, null, thread, labelStrings)
        {
        }

        public ProgressDialog(string titleText, bool estimateTime, int maximum, Task task, params string[] labelStrings)
            : this(titleText, estimateTime, maximum, (Thread)null, labelStrings)
        {
            this.task = task;
        }

        /// <summary>
        /// Restarts the time estimate from the current position. restartTimeSpan holds the time
        /// already spent and is added to later estimates. For example, restarting at 60 s means a
        /// projection of 30 s from the new start shows as 90 s.
        /// </summary>
        public void RestartEstimatedTime()
        {
            estStartPoint = position;
            estimateStartTime = DateTime.Now;
            restartTimeSpan = new TimeSpan(estimateStartTime.Ticks - startTime.Ticks);
        }

        public void UpdateElapsedTime(CancellationToken ct)
        {
            if (!InvokeRequired)
            {
                ShowElapsedTime(ct);
            }
            else
            {
                // BeginInvoke does not block the background loop while the UI thread is busy.
                BeginInvoke(new ShowTimeInvoker(ShowElapsedTime), ct);
            }
        }

        private void UpdateElapsedTimeThread(CancellationToken ct)
        {
            var waitHandle = ct.WaitHandle;

            while (position < rangeTo)
            {
                // WaitOne returns true once the token is cancelled, which ends the loop at once.
                // Otherwise it waits one second between updates.
                if (waitHandle.WaitOne(1000))
                    break;

                UpdateElapsedTime(ct);
            }
        }

        #region Progress dialog help methods

        /// <summary>
        /// The work happens only when the formatted elapsed seconds change, so repeated calls
        /// within the same second just format and compare a string. The estimate appears only after
        /// more than 10 % of the work since estStartPoint is done.
        /// </summary>
        private void ShowElapsedTime(CancellationToken ct)
        {
            if (ct.IsCancellationRequested)
                return;

            if (lblElapsed != null)
            {
                TimeSpan span = new TimeSpan(DateTime.Now.Ticks - startTime.Ticks);
                string s = GlobalStrings.ElapsedTime + string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
                if (!s.Equals(lblElapsed.Text))
                {
                    lblElapsed.Text = s;

                    int scope = progressBar.Maximum - estStartPoint;
                    // For example, Minimum 0, Maximum 200, estStartPoint 0 and position 50 give a
                    // scope of 200 and 50 / 200 * 100 = 25 %.
                    int percentComplete = (int)(((double)(position - progressBar.Minimum - estStartPoint)) / scope * 100);

                    if(percentComplete > 10)
                    {
                        span = new TimeSpan(DateTime.Now.Ticks - estimateStartTime.Ticks);
                        // The projected total is the time since estimateStartTime divided by the
                        // percentage, times 100. For example, 30 s at 20 % gives 150 s, shown as
                        // 00:02:30 once restartTimeSpan is added.
                        span = new TimeSpan(0, 0, (int)(span.TotalSeconds / percentComplete * 100));
                        span += restartTimeSpan;
                        lblRemaining.Text = GlobalStrings.ProgressBarEstimatedTime + string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
                    }

                    if (ct.IsCancellationRequested)
                        return;

                    // DoEvents lets the label repaint and input be handled when this runs on the
                    // UI thread during long synchronous work.
                    Application.DoEvents();
                }
            }
        }
        #endregion

        #region Cancellable
        /// <summary>
        /// Canceled is raised only by the IsCancelling setter when given true. OnClosing does this
        /// on a Cancel close.
        /// </summary>
        public event EventHandler Canceled;

        /// <summary>
        /// Position holds the last value reported by the worker, even when throttling skipped the
        /// bar update.
        /// </summary>
        public int Position
        {
            get { return position; }
        }

        public int RangeFrom
        {
            get { return rangeFrom; }
        }

        public int RangeTo
        {
            get { return rangeTo; }
        }

        /// <summary>
        /// This method is needed in multithreding case when generic exceptions will be 
        /// catch and hide dialog without force
        /// </summary>
        public void HideOnError()
        {
            // Any exception from Invoke, for example when the form is already gone, is swallowed.
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new NoArgsDelegate(InnerHideOnError));
                }
                else
                {
                    InnerHideOnError();
                }
            }
            catch (Exception) { }
        }

        private void InnerHideOnError()
        {
            Hide();
        }

        /// <summary>
        /// Sets whether the user can cancel our windows.
        /// </summary>
        /// <param name="enabled"><b>true</b> to enable cancel, <b>false</b> to disable.</param>
        public void SetCancellable(bool enabled)
        {
            try
            {
                if (InvokeRequired)
                {
                    // Invoke is synchronous, so the worker continues only after the UI thread has
                    // applied the change.
                    Invoke(new SetCancellableInvoker(DoSetCancellable), enabled);
                }
                else
                {
                    DoSetCancellable(enabled);
                }
            }
            catch
            {
            }
        }

        private void DoSetCancellable(bool enabled)
        {
            // OnClosing checks CanCancel. Its default is false, so a Cancel close is refused until
            // SetCancellable(true) is called.
            CanCancel = enabled;
            ControlBox = enabled;
            if (cancelButton != null)
                cancelButton.Enabled = enabled;
        }

        /// <summary>
        /// Hides the cancel button control.
        /// </summary>
        public void HideCancel()
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new NoArgsDelegate(DoHideCancel));
                }
                else
                {
                    DoHideCancel();
                }
            }
            catch
            {
            }
        }

        private void DoHideCancel()
        {
            DoSetCancellable(false);
            if (cancelButton != null)
                cancelButton.Visible = false;
            // The form shrinks so it ends 13 px below the time labels, or below the bar when there
            // are none, which drops the button row.
            ClientSize = new Size(CLIENT_WIDTH, (lblElapsed != null ? lblElapsed.Bottom : progressBar.Bottom) + 13);
        }

        /// <summary>
        /// Has the user attempted to cancel the dialog.
        /// </summary>
        /// <remarks>
        /// The flag is raised only after the execution thread acknowledges
        /// the request by calling <see cref="IsCancelling"/>.
        /// </remarks>
        /// <value><b>true</b> if the user attempted to cancel the dialog, <b>false</b> otherwise.</value>
        public bool IsCancelling
        {
            get
            {
                // The getter latches true once cancelEvent is set, but it does not raise Canceled.
                // Setting false clears the flag, yet the next read turns it true again if the
                // event is still set.
                if (!isCancelling && cancelEvent.WaitOne(0, false))
                {
                    isCancelling = true;
                }
                return isCancelling;
            }
            set
            {
                isCancelling = value;
                if (value && Canceled != null)
                {
                    Canceled(this, EventArgs.Empty);
                }
            }
        }

        public bool CanCancel { get; set; }

        #endregion

        #region IProgressCallback implementation - Progress Bar manipulation.

        /// <summary>
        /// Sets the style of the progress bar.
        /// </summary>
        /// <param name="style"><c>Continuous</c>, <c>Marquee</c> (Vista), or <c>Blocks</c>. May be ignored by some OS/Comctl32 version combinations.</param>
        public void SetProgressBarStyle(ProgressBarStyle style)
        {
            try
            {
                if (InvokeRequired)
                {
                    Invoke(new SetProgressBarStyleInvoker(DoSetProgressBarStyle), style);
                }
                else
                {
                    DoSetProgressBarStyle(style);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets the range of the progress bar.
        /// </summary>
        /// <param name="minimum">Range minimum value. Specify -1 to leave unchanged.</param>
        /// <param name="maximum">Range maximum value. Specify -1 to leave unchanged.</param>
        public void SetRange(int minimum, int maximum)
        {
            try
            {
                if (InvokeRequired)
                {
                    // Invoke is synchronous, so the bar's bounds read afterwards are the ones
                    // DoSetRange applied.
                    Invoke(new SetRangeInvoker(DoSetRange), minimum, maximum);
                }
                else
                {
                    DoSetRange(minimum, maximum);
                }
                // The bar's range is stored as DoSetRange left it, so -1 keeps a bound unchanged
                // here too. SetPosition's 1% threshold is computed from these values.
                rangeFrom = progressBar.Minimum;
                rangeTo = progressBar.Maximum;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the text of the label at the given index.
        /// </summary>
        /// <param name="labelNum">Index of the label to update.</param>
        /// <param name="text">The new text of the label control.</param>
        public void SetText(int labelNum, string text)
        {
            try
            {
                if (this.InvokeRequired)
                {
                    // BeginInvoke queues the update, so the worker does not wait for the label to
                    // change.
                    BeginInvoke(new SetTextInvoker(DoSetText), labelNum, text);
                }
                else
                {
                    DoSetText(labelNum, text);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the text of either label by name.
        /// </summary>
        /// <param name="labelName">Name of the label to update.</param>
        /// <param name="text">The new text of the label control.</param>
        public void SetText(string labelName, string text)
        {
            try
            {
                // While the timer runs, texts are only stored, and the latest value per name wins.
                // A null name is stored under the empty key, which the timer maps back to null,
                // meaning the percentage format.
                if (!_isTimerRun)
                {
                    if (InvokeRequired)
                    {
                        BeginInvoke(new SetTextByNameInvoker(DoSetText), labelName, text);
                    }
                    else
                    {
                        DoSetText(labelName, text);
                    }
                }
                else
                {
                    _updateInfo[labelName ?? ""] = text;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the position within the current step (delta) of the progress bar.
        /// </summary>
        /// <param name="val"></param>
        public void SetPosition(int val)
        {
            try
            {

                // The bar is updated when the value moves backwards, first reaches rangeTo, or
                // moves more than 1 % of the range. It is also updated when the bar was reset to
                // Minimum, for example by SetRange, after earlier progress. For example, range
                // 0..1000 gives a threshold of 10: from 100, a value of 105 is skipped and 111 is
                // applied.
                if (lastPosition > val
                    || val == rangeTo && lastPosition != val
                    || val - lastPosition > (rangeTo - rangeFrom) / 100
                    || lastPosition > 0 && progressBar.Value == progressBar.Minimum && progressBar.Value < lastPosition)
                {
                    lastPosition = val;
                    if (!InvokeRequired)
                    {
                        DoSetPosition(val);
                    }
                    else
                    {
                        Invoke(new SetStepInvoker(DoSetPosition), val);
                    }
                }
                position = val;

                
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Advances the current position of the progress bar by the amount of the Step property.
        /// </summary>
        public void PerformStep()
        {
            try
            {
                if (!InvokeRequired)
                {
                    DoPerformStep();
                }
                else
                {
                    Invoke(new PerformStepInvoker(DoPerformStep));
                }
                // position advances by step, which stays 1 in this class, whatever Step the bar
                // itself uses.
                position += step;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sets the current position of the progress bar.
        /// </summary>
        /// <param name="val">The desired new value for progress bar.</param>
        public void StepTo(int val)
        {
            try
            {
                // The bar is updated when the value is 0, reaches rangeTo, moves backwards (as when
                // a new range starts again) or has moved more than rangeTo / 50 (at most 100) since
                // the last update. Example: rangeTo 1000 gives 20. The initial -100 lets the first
                // call through.
                int scopeStep = Math.Min(100, rangeTo / 50);
                if (val == 0 || val == rangeTo || val < lastUpdateValue || val - lastUpdateValue > scopeStep)
                {
                    lastUpdateValue = val;

                    if (!InvokeRequired)
                    {
                        DoStepTo(val);
                    }
                    else
                    {
                        Invoke(new StepToInvoker(DoStepTo), val);
                    }
                    position = val;
                }
                else
                {
                    position = val;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Increments the current position of the progress bar by the specified value.
        /// </summary>
        /// <param name="val">The amount by which to increment the progress bar's current position.</param>
        public void Increment(int val)
        {
            try
            {
                if (!InvokeRequired)
                {
                    DoIncrement(val);
                }
                else
                {
                    Invoke(new IncrementInvoker(DoIncrement), val);
                }
                // The recorded position follows the increment even though the bar may clamp at
                // Maximum.
                position += val;
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Implementation - sets progress bar values.

        ///<summary>
        /// set the progress bar style.
        ///</summary>
        ///<param name="style">the style.</param>
        private void DoSetProgressBarStyle(ProgressBarStyle style)
        {
            progressBar.Style = style;
            progressBar.Refresh();
        }

        /// <summary>
        /// Set the text in the label by index.
        /// </summary>
        /// <param name="text">the text.</param>
        private void DoSetText(int textLabel, string text)
        {
            if (text != null)
            {
                // A negative index replaces the percentage format. The % label's index does the
                // same, so its text is never set directly. Indexes out of range are ignored.
                if (textLabel < 0)
                {
                    updateText = text;
                    DoUpdate();
                }
                else
                {
                    if (textLabel >= 0 && textLabel < textLabels.Length)
                    {
                        if (ReferenceEquals(updateLabel, textLabels[textLabel]))
                        {
                            updateText = text;
                            DoUpdate();
                        }
                        else
                        {
                            // Doubling & makes WinForms show a literal ampersand instead of
                            // treating it as a mnemonic.
                            textLabels[textLabel].Text = text.Replace("&", "&&");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set the text in the label by name.
        /// </summary>
        /// <param name="text">the text.</param>
        private void DoSetText(string name, string text)
        {
            if (text != null)
            {
                if (name == null)
                {
                    updateText = text;
                    DoUpdate();
                }
                else
                {
                    // Only the first label with a matching name is changed, and unlike the index
                    // overload the text is not escaped for &.
                    foreach (var lbl in textLabels)
                    {
                        if (lbl.Name == name)
                        {
                            if (lbl == updateLabel)
                            {
                                updateText = text;
                                DoUpdate();
                            }
                            else
                            {
                                lbl.Text = text;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set the progress bar range.
        /// </summary>
        /// <param name="minimum">the minimum.</param>
        /// <param name="maximum">the maximum.</param>
        private void DoSetRange(int minimum, int maximum)
        {
            // A negative bound means keep the current one. A new maximum must exceed the current
            // Minimum, and a new minimum must be below the current Maximum. When both are given,
            // min must be less than max, otherwise nothing changes. For example, SetRange(-1, 500)
            // on 0..100 gives 0..500. The value is reset to Minimum in every case.
            if (minimum < 0)
            {
                if (maximum > progressBar.Minimum)
                {
                    progressBar.Maximum = maximum;
                }
            }
            else if (maximum < 0)
            {
                if (minimum < progressBar.Maximum)
                {
                    progressBar.Minimum = minimum;
                }
            }
            else if (minimum < maximum)
            {
                progressBar.Minimum = minimum;
                progressBar.Maximum = maximum;
            }
            progressBar.Value = progressBar.Minimum;
            DoUpdate();
        }

        /// <summary>
        /// Increments the position of the progress bar
        /// </summary>
        /// <param name="val">the amount to increment.</param>
        private void DoIncrement(int val)
        {
            progressBar.Increment(val);
            // CancellationToken.None means the elapsed display is always refreshed here.
            ShowElapsedTime(CancellationToken.None);
            DoUpdate();
        }

        /// <summary>
        /// Perform a step of the progress bar.
        /// </summary>
        private void DoPerformStep()
        {
            // The cast is needed because RollingProgressBar.PerformStep hides the base method
            // rather than overriding it. The rolling version wraps past Maximum, while the
            // standard one stops there.
            if (estimateTime)
            {
                ((RollingProgressBar)progressBar).PerformStep();
            }
            else
            {
                progressBar.PerformStep();
            }
            ShowElapsedTime(CancellationToken.None);
            DoUpdate();
        }

        /// <summary>
        /// Set the positiion of the progress bar.
        /// </summary>
        /// <param name="val">the position.</param>
        private void DoSetPosition(int val)
        {
            // The value is clamped because setting ProgressBar.Value outside Minimum..Maximum
            // throws ArgumentOutOfRangeException.
            if (val > progressBar.Maximum)
            {
                val = progressBar.Maximum;
            }
            else if (val < progressBar.Minimum)
            {
                val = progressBar.Minimum;
            }
            progressBar.Value = val;
            ShowElapsedTime(CancellationToken.None);
            DoUpdate();
        }

        /// <summary>
        /// Set the step position of the progress bar.
        /// </summary>
        /// <param name="val">the position.</param>
        private void DoStepTo(int val)
        {
            if (val > progressBar.Maximum)
            {
                val = progressBar.Maximum;
            }
            else if (val < progressBar.Minimum)
            {
                val = progressBar.Minimum;
            }
            progressBar.Value = val;
            ShowElapsedTime(CancellationToken.None);
            DoUpdate();
        }

        /// <summary>
        /// Gets or sets the format text of the progress update string (replacement for {0} percentage).
        /// </summary>
        /// <value>The text.</value>
        public string PercentCompleteText
        {
            // The format uses {0} for the whole-number percentage that DoUpdate computes.
            get { return updateText; }
            set { updateText = value; }
        }

        /// <summary>
        /// Updates the progress bar percentage complete.
        /// </summary>
        private void DoUpdate()
        {
            if (!estimateTime)
            {
                if (updateText != null)
                {
                    if (updateLabel == null)
                    {
                        // The multiplication by 100L avoids int overflow on large values. Example:
                        // Value 3 in 0..8 gives 300 / 8 = 37, and in 2..10 gives 100 / 8 = 12.
                        // With estimateTime set, no percentage text is written.
                        Text = string.Format(updateText, ((progressBar.Value - progressBar.Minimum) * 100L) / (progressBar.Maximum - progressBar.Minimum));
                    }
                    else
                    {
                        updateLabel.Text = string.Format(updateText, ((progressBar.Value - progressBar.Minimum) * 100L) / (progressBar.Maximum - progressBar.Minimum));
                    }
                }
            }
            progressBar.Refresh();

            // DoEvents keeps the dialog painting and the cancel button responsive when progress is
            // reported on the UI thread.
            Application.DoEvents();
        }
        #endregion

        #region Form overrides.
        /// <summary>
        /// Handles the Load event for the form.
        /// </summary>
        /// <param name="e">A <b>EventArgs</b> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // all this complicated code is just to make the labels line up nicell...
            if (labels != null)
            {
                // AutoSize captions only know their width after load. Each text label with a
                // caption is moved to start 3 px after the widest caption, and widened by the
                // amount it moved so its right edge stays put. For example, caption rights of 60
                // and 75 give a start of 78, so a label at 90 moves left and grows by 12.
                int maxLabelRight = 0;
                for (int i = 0; i < labels.Length; i++)
                {
                    Label lbl = labels[i];
                    if (lbl != null && lbl.Right > maxLabelRight)
                    {
                        maxLabelRight = lbl.Right;
                    }
                }

                maxLabelRight += LABEL_GAP / 2;
                for (int i = 0; i < labels.Length; i++)
                {
                    Label lbl = labels[i];
                    if (lbl != null)
                    {
                        int inc = textLabels[i].Left - maxLabelRight;
                        textLabels[i].Left = maxLabelRight;
                        textLabels[i].Width += inc;
                    }
                }
            }

            // The worker is started only here, after the form exists, so its first callbacks have
            // a window to marshal to. A task passed in must not be started yet, because Task.Start
            // throws on a started task.
            if (thread != null && !thread.IsAlive)
            {
                if (needsParam)
                {
                    thread.Start(threadParam);
                }
                else
                {
                    thread.Start();
                }
            }
            else if (task != null)
            {
                task.Start();
            }
            // raise an event to tell whoever created us that we are loaded...
            initEvent.Set();
        }

        /// <summary>
        /// Handles the Closing event for the control.
        /// </summary>
        /// <param name="e">A <b>CancelEventArgs</b> that holds event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Do not allow closing by cancel while cancelling is disabled.
            if(DialogResult == DialogResult.Cancel && !CanCancel)
            {
                // Closing with OK goes ahead even when CanCancel is false. Closing with the
                // window's close box on a modal form counts as Cancel.
                e.Cancel = true;
                base.OnClosing(e);
                return;
            }

            // raise an event to tell whoever created us that they need to stop doing stuff...
            cancelEvent.Set();

            if (DialogResult == DialogResult.Cancel)
            {
                // The setter raises Canceled, so subscribers hear of a user cancel before the
                // worker is waited on.
                IsCancelling = true;
            }
            base.OnClosing (e);

            if (thread != null)
            {
                // The close waits at most 250 ms for the worker and then goes on. The worker
                // thread built by ProgressThreadDialog is a background thread.
                thread.Join(250);
            }
            else if (task != null)
            {
                try
                {
                    // Exceptions from the task, including a fault or a cancellation, are swallowed
                    // so closing always completes.
                    task.Wait(250);
                }
                catch (OperationCanceledException)
                {
                }
                catch (AggregateException ex)
                    when (ex.InnerExceptions.Any(x => x is OperationCanceledException))
                {
                }
                catch (Exception)
                {
                }

            }

            if (_updateElapsedTimeTask != null)
            {
                // Cancelling the token wakes the elapsed-time loop's WaitOne so it exits.
                _cts.Cancel();
                _cts.Dispose();
                _updateElapsedTimeTask = null;
            }
        }

        /// <summary>
        /// Workers can wait on this handle or poll it instead of reading IsCancelling.
        /// </summary>
        public ManualResetEvent CancelEvent
        {
            get { return cancelEvent; }
        }

        public ManualResetEvent InitEvent
        {
            get { return initEvent; }
        }

        #endregion
		
		#region Implementation - delegates that can be used by worker threads to update UI data.

		/// <summary>
		/// These typed delegates carry arguments through Invoke and BeginInvoke to the Do* methods.
		/// </summary>
		private delegate void SetProgressBarStyleInvoker(ProgressBarStyle style);
		private delegate void SetCancellableInvoker(bool val);
		private delegate void SetRangeInvoker(int minimum, int maximum);
		private delegate void SetTextInvoker(int num, string text);
        private delegate void SetTextByNameInvoker(string name, string text);
        private delegate void SetStepInvoker(int val);
		private delegate void PerformStepInvoker();
		private delegate void StepToInvoker(int val);
		private delegate void IncrementInvoker(int val);
        private delegate void ShowTimeInvoker(CancellationToken ct);
		private delegate void NoArgsDelegate();
		#endregion
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressDialog));
			this.SuspendLayout();
			// 
			// ProgressDialog
			// 
			resources.ApplyResources(this, "$this");
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "ProgressDialog";
			ResumeLayout(false);

		}

        /// <summary>
        /// Text queued by workers while the timer runs is keyed by label name, with the empty key
        /// standing for the percentage format. Workers write it and the UI thread reads it, hence
        /// the concurrent dictionary.
        /// </summary>
        private ConcurrentDictionary<string, string> _updateInfo;
        private System.Windows.Forms.Timer _timer;
        private bool _isTimerRun = false;
        /// <summary>
        /// A Windows Forms timer raises Tick on the thread that runs the form's message loop, so
        /// queued texts are applied there every 50 ms. Call this before workers use SetText by name
        /// so their texts are queued.
        /// </summary>
        public void StartUpdateTextTimer()
        {
            if (_updateInfo == null)
            {
                _updateInfo = new ConcurrentDictionary<string, string>();
            }
            _timer = new System.Windows.Forms.Timer();
            _timer.Tick += UpdateTextTimerProc;
            _timer.Interval = 50;
            _timer.Start();
            _isTimerRun = true;
        }

        private void UpdateTextTimerProc(object sender, EventArgs e)
        {
            // Entries are not removed after being applied, so every tick reapplies all queued
            // texts until StopUpdateTextTimer clears them.
            foreach (var kv in _updateInfo)
            {
                DoSetText(string.IsNullOrEmpty(kv.Key) ? null : kv.Key, kv.Value);
            }
        }


        /// <summary>
        /// This expects a prior StartUpdateTextTimer, since it uses _timer directly. Texts queued
        /// after the last tick are discarded by Clear.
        /// </summary>
        public void StopUpdateTextTimer()
        {
            _timer.Stop();
            _timer.Dispose();
            _timer = null;
            _isTimerRun = false;
            _updateInfo.Clear();
        }

        #region Additional Button

        /// <summary>
        /// The form is disabled only while the handler's task is still running. A non-null result
        /// becomes the DialogResult, which closes the modal form through OnClosing. Handler
        /// exceptions are swallowed, and the form is re-enabled in every case.
        /// </summary>
        private async void AdditionalActionButton_Click(object sender, EventArgs e)
        {
            if (additionalActionButtonHandler != null)
            {
                try
                {
                    var runningTask = additionalActionButtonHandler();

                    if (!runningTask.IsCompleted)
                    {
                        Enabled = false;
                    }

                    var res = await runningTask;
                    if (res != null)
                    {
                        DialogResult = res.Value;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    Enabled = true;
                }
            }
        }

        #endregion

        #region Cancel button

        /// <summary>
        /// The handler's task is awaited with the form disabled if it has not completed yet.
        /// Exceptions are swallowed, and the form is re-enabled in every case.
        /// </summary>
        private async void CancelButton_Click(object sender, EventArgs e)
        {
            if (cancelButtonHandler != null)
            {
                try
                {
                    var runningTask = cancelButtonHandler();

                    if (!runningTask.IsCompleted)
                    {
                        Enabled = false;
                    }

                    await runningTask;
                }
                catch (Exception)
                {
                }
                finally
                {
                    Enabled = true;
                }
            }
        }

        #endregion

        public void ShowAditionalButton(string buttonText, Func<Task<DialogResult?>> btnClickHandler)
        {
            additionalActionButton.Text = buttonText;
            additionalActionButton.Enabled = true;
            additionalActionButton.Visible = true;
            additionalActionButtonHandler = btnClickHandler;

            using (Graphics g = CreateGraphics())
            {
                // The measured text may use at most the width left beside the cancel button and
                // its gaps.
                var desiredWidth = g.MeasureString(buttonText, additionalActionButton.Font, CLIENT_WIDTH - cancelButton.Width - 7 - 14);
                additionalActionButton.Width = (int) desiredWidth.Width + additionalActionButton.Margin.Left + additionalActionButton.Margin.Right + additionalActionButton.Padding.Left + additionalActionButton.Padding.Right + 4;
            }

            // The cancel button moves to 7 px from the right edge, and the extra button sits 7 px
            // to its left. For example, width 415 and the default cancel width of 75 put cancel at
            // x = 333 and end the extra button at 326.
            cancelButton.Location = new Point(CLIENT_WIDTH - cancelButton.Width - 7, cancelButton.Location.Y);
            additionalActionButton.Location = new Point(CLIENT_WIDTH - cancelButton.Width - 14 - additionalActionButton.Width, additionalActionButton.Location.Y);
        }

        public void SetCancelButtonAsyncHandler(Func<Task> btnClickHandler)
        {
            cancelButtonHandler = btnClickHandler;
        }
    }
}
