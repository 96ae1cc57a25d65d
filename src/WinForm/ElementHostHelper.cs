/*
 * Adds an extension that makes an ElementHost reapply its Cursor mapping whenever its Parent
 * changes while it has a HostContainer.
 */
using System.Windows.Forms.Integration;

namespace FTM.Shared.Controls.WinForm
{
    public static class ElementHostHelper
    {
        public static void FixCursorUpdating(this ElementHost elemHost)
        {
            var propertyMap = elemHost.PropertyMap;
            // Adds to the existing Parent translator rather than replacing it; each call adds one
            // more subscription.
            propertyMap["Parent"] += OnParentChange;
        }

        private static void OnParentChange(object objHost, string propertyName, object value)
        {
            var elemHost = (ElementHost) objHost;
            if (elemHost.HostContainer != null)
                elemHost.PropertyMap.Apply("Cursor");
        }
    }
}
