using System;
using System.ComponentModel;

namespace FTM.Shared.Controls.WinFormsHelpers
{
    /// <summary>
    /// A component that calls back when disposed, so disposal of a container it is added to can be
    /// observed.
    /// </summary>
    public sealed class DisposerComponent: Component
    {
        private readonly Action<bool> _onDispose;

        public DisposerComponent(Action<bool> onDispose)
        {
            _onDispose = onDispose ?? throw new ArgumentNullException(nameof(onDispose));
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Runs after the base disposal and receives the same disposing flag. A component whose
            // constructor threw has no callback when it is finalized.
            _onDispose?.Invoke(disposing);
        }
    }
}
