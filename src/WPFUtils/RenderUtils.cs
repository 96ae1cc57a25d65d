/*
 * Makes a visual's hosting HwndTarget render in software only; other composition targets are left
 * unchanged.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace FTM.Shared.Controls.WPFUtils
{
    public static class RenderUtils
    {
        public static void SetSoftwareRenderMode(Visual visual)
        {
            if (PresentationSource.FromVisual(visual).CompositionTarget is HwndTarget hwndTarget)
                hwndTarget.RenderMode = RenderMode.SoftwareOnly;
        }
    }
}
