using System;
using System.Threading;
using System.Windows.Forms;

namespace FTM.Shared.Controls
{
	/// <summary>
	/// Base class for work run on a background thread behind a ProgressDialog. Subclasses implement
	/// ThreadMain and report progress through the forwarding members.
	/// </summary>
	public abstract class ProgressThreadDialog : IProgressCallback
	{
		private ProgressDialog progressDlg;

        protected abstract void ThreadMain();

		/// <summary>
		/// This constructor leaves the dialog unset. A subclass must call Init before using any
		/// other member, or they throw NullReferenceException.
		/// </summary>
		public ProgressThreadDialog()
		{
		}

		public ProgressThreadDialog(string titleText, params string[] labelStrings)
		{
			Init(titleText, false, 100, labelStrings);
		}

		public ProgressThreadDialog(string titleText, bool useRollingProgress, params string[] labelStrings)
		{
			Init(titleText, useRollingProgress, 100, labelStrings);
		}

		public ProgressThreadDialog(string titleText, bool useRollingProgress, int maximum, params string[] labelStrings)
		{
			Init(titleText, useRollingProgress, maximum, labelStrings);
		}

		protected void Init(string titleText, bool useRollingProgress, int maximum, params string[] labelStrings)
		{
			Thread thread = new Thread(new ThreadStart(ThreadProc));
			// A background thread does not keep the process alive if the user interface exits
			// first.
			thread.IsBackground = true;
			// The dialog starts this thread in its OnLoad, so the work begins only once the dialog
			// is shown.
			progressDlg = new ProgressDialog(titleText, useRollingProgress, maximum, thread, labelStrings);
		}


		private void ThreadProc()
		{
            ThreadMain();
		}

        public delegate void UpdateHandler(ProgressUpdateType type, int val, string str1, string str2);


		/// <summary>
		/// Gets whether the last work for the dialog was completed correctly.
		/// </summary>
		/// <value><b>true</b> if the last work was completed correctly, <b>false</b> otherwise.</value>
		public bool WorkCompleted
		{
			get
			{
				// This is true only after CloseDialog(true). A cancel, or any other close, gives
				// false.
				return progressDlg.DialogResult == DialogResult.OK;
			}
		}

		#region IProgressCallback implementation - delegation.

		/// <summary>
		/// Sets the range of the progress bar.
		/// </summary>
		/// <param name="minimum">Range minimum value. Specify -1 to leave unchanged.</param>
		/// <param name="maximum">Range maximum value. Specify -1 to leave unchanged.</param>
		public void SetRange(int minimum, int maximum)
		{
			progressDlg.SetRange(minimum, maximum);
		}

		/// <summary>
		/// Sets the text of the ith label.
		/// </summary>
		/// <param name="textLabel">Index of label.</param>
		/// <param name="text">The new text of the label control.</param>
		public void SetText(int textLabel, string text)
		{
			progressDlg.SetText(textLabel, text);
		}

        /// <summary>
        /// Sets the text of the label with the given name.
        /// </summary>
        /// <param name="name">Name of the label.</param>
        /// <param name="text">The new text of the label control.</param>
        public void SetText(string name, string text)
        {
            progressDlg.SetText(name, text);
        }

		/// <summary>
		/// Sets the position within the current step (delta) of the progress bar.
		/// </summary>
		/// <param name="val"></param>
		public void SetPosition(int val)
		{
			progressDlg.SetPosition(val);
		}

		/// <summary>
		/// Advances the current position of the progress bar by the amount of the Step property.
		/// </summary>
		public void PerformStep()
		{
			progressDlg.PerformStep();
		}

		/// <summary>
		/// Sets the current position of the progress bar.
		/// </summary>
		/// <param name="val">The desired new value for progress bar.</param>
		public void StepTo(int val)
		{
			progressDlg.StepTo(val);
		}

		/// <summary>
		/// Increments the current position of the progress bar by the specified value.
		/// </summary>
		/// <param name="val">The amount by which to increment the progress bar's current position.</param>
		public void Increment(int val)
		{
			progressDlg.Increment(val);
		}

		/// <summary>
		/// Whether progress dialog is cancelled.
		/// </summary>
		public bool IsCancelling
		{
			get
			{
				return progressDlg.IsCancelling;
			}
			set
			{
				progressDlg.IsCancelling = value;
			}
		}
		#endregion

		/// <summary>
		/// Close the progress dialog.
		/// </summary>
		/// <param name="workCompleted">Was successfull.</param>
		public void CloseDialog(bool workCompleted)
		{
			//This must be done after the thread's dialog.ShowDialog 
			progressDlg.DialogResult = workCompleted ? DialogResult.OK : DialogResult.Cancel;
		}

		/// <summary>
		/// Shows the dialog modally. The dialog starts ThreadMain once it is loaded.
		/// </summary>
		public DialogResult ShowDialog(IWin32Window owner)
		{
			return progressDlg.ShowDialog(owner);
		}

		/// <summary>
		/// Sets whether the user can cancel the dialog.
		/// </summary>
		public void SetCancellable(bool enabled)
		{
			progressDlg.SetCancellable(enabled);
		}

		public ManualResetEvent CancelEvent
		{
			get { return progressDlg.CancelEvent; }
		}

		public ManualResetEvent InitEvent
		{
			get { return progressDlg.InitEvent; }
		}

        /// <summary>
        /// SetMinimum and SetMaximum pass -1 to keep the other bound. SetText with two strings sets
        /// a label by name (str1 is the name, str2 the text). Otherwise val is the label index and
        /// the non-null string is the text. Unknown types are ignored.
        /// </summary>
        public void Update(ProgressUpdateType type, int val, string str1, string str2)
        {
            try
            {
                switch (type)
                {
                    case ProgressUpdateType.SetMinimum:
                        SetRange(val, -1);
                        break;
                    case ProgressUpdateType.SetMaximum:
                        SetRange(-1, val);
                        break;
                    case ProgressUpdateType.SetText:
                        if (str1 != null && str2 != null)
                        {
                            SetText(str1, str2);
                        }
                        else
                        {
                            SetText(val, str1 != null ? str1 : str2);
                        }
                        break;
                    case ProgressUpdateType.SetStep:
                        SetPosition(val);
                        break;
                    case ProgressUpdateType.PerformStep:
                        PerformStep();
                        break;
                    case ProgressUpdateType.StepTo:
                        StepTo(val);
                        break;
                    case ProgressUpdateType.Increment:
                        Increment(val);
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
