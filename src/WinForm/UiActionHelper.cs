using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Forms;

namespace FTM.Shared.Controls.WinForm
{
    /// <summary>
    /// Runs UI actions on a control's thread, holding them until the handle exists when it does not
    /// yet.
    /// </summary>
    public static class UiActionHelper
    {
        private static readonly IDictionary<Control, Queue<Action>> DeferredActionStorage = new ConcurrentDictionary<Control, Queue<Action>>();

        /// <summary>
        /// Returns true when the action ran or was posted, false when it was queued or the control
        /// is null or disposed.
        /// </summary>
        public static bool ProcessWithDeferred(Control contextControl, Action uiAction)
        {
            if (contextControl == null || contextControl.IsDisposed)
                return false;

            if (!contextControl.IsHandleCreated)
            {
                // The handle is checked again under the lock that the flush takes its queue under,
                // so an action is either queued before the flush or finds the handle and runs
                // below. A control that has its handle never takes the lock.
                lock (DeferredActionStorage)
                {
                    if (!contextControl.IsHandleCreated)
                    {
                        if (DeferredActionStorage.TryGetValue(contextControl, out var queue))
                        {
                            queue.Enqueue(uiAction);
                        }
                        else
                        {
                            // The HandleCreated handler is subscribed only with the first queued
                            // action, so each control gets one subscription. A control disposed
                            // before it has a handle leaves the dictionary too.
                            DeferredActionStorage.Add(contextControl, new Queue<Action>(new[] { uiAction }));
                            contextControl.HandleCreated += ControlOnHandleCreated;
                            contextControl.Disposed += (s, e) => { lock (DeferredActionStorage) DeferredActionStorage.Remove((Control)s); };
                        }

                        return false;
                    }
                }
            }

            // Posts across threads and runs inline on the UI thread.
            if (contextControl.InvokeRequired && uiAction != null)
                contextControl.BeginInvoke(uiAction);
            else
                uiAction?.Invoke();

            return true;
        }

        /// <summary>
        /// Flushes the control's queue in order once its handle exists.
        /// </summary>
        private static void ControlOnHandleCreated(object sender, EventArgs e)
        {
            if (!(sender is Control control))
                return;

            // Unsubscribed first so a recreated handle does not replay anything.
            control.HandleCreated -= ControlOnHandleCreated;
            Queue<Action> queue;
            lock (DeferredActionStorage)
            {
                if (!DeferredActionStorage.TryGetValue(control, out queue))
                    return;

                // The entry is removed before any action runs, so the control is not kept in the
                // static dictionary even if one throws, and no later action joins this queue.
                DeferredActionStorage.Remove(control);
            }

            bool useBeginInvoke = control.InvokeRequired;
            if (useBeginInvoke)
            {
                while (queue.Count > 0)
                {
                    var item = queue.Dequeue();

                    if (item != null)
                        control.BeginInvoke(item);
                }
            }
            else
            {
                while (queue.Count > 0)
                    queue.Dequeue()?.Invoke();
            }
        }
    }
}
