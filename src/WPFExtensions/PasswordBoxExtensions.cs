/*
 * Adds a SetSelection extension that calls PasswordBox's non-public Select method through
 * reflection, looked up once in the static constructor.
 */
using System.Reflection;
using System.Windows.Controls;

namespace FTM.Shared.Controls.WPFExtensions
{
    public static class PasswordBoxExtensions
    {
        private static readonly MethodInfo _selectMethodInfo;

        static PasswordBoxExtensions()
        {
            _selectMethodInfo = typeof(System.Windows.Controls.PasswordBox)
                .GetMethod("Select", BindingFlags.NonPublic | BindingFlags.Instance);
        }

        public static void SetSelection(this System.Windows.Controls.PasswordBox passwordBox, int start, int length = 0)
        {
            // If the lookup found no such method, the call does nothing; length defaults to 0.
            _selectMethodInfo?.Invoke(passwordBox, new object[] { start, length });
        }
    }
}
