/*
 * On each validation error event that reaches the associated element, FirstChild is asked for a
 * visible, enabled element that currently has a validation error. If that element is a TextBox or
 * PasswordBox, all its text is selected and it takes focus so the user can retype the value at
 * once. An element of any other type is found but neither selected nor focused.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using FTM.Shared.Controls.WPFUtils;

namespace FTM.Shared.Controls.WPFBehaviors
{
    public class SelectFirstControlWithValidationErrorBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            Validation.AddErrorHandler(AssociatedObject, Element_OnValidationError);

        }

        protected override void OnDetaching()
        {
            Validation.RemoveErrorHandler(AssociatedObject, Element_OnValidationError);
            base.OnDetaching();
        }

        /// <summary>
        /// Static so the delegate passed to RemoveErrorHandler matches the one added in OnAttached.
        /// </summary>
        private static void Element_OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            var elementWithError = ((UIElement)sender).FirstChild(child => child.IsVisible &&
                                                         child.IsEnabled &&
                                                         Validation.GetHasError(child));
            if (elementWithError != null)
            {
                UIElement elementToGetFocus = null;
                // Only the two text-entry types are handled here; any other match leaves
                // elementToGetFocus null.
                switch (elementWithError)
                {
                    case TextBox txtBox:
                        txtBox.SelectAll();
                        elementToGetFocus = txtBox;
                        break;
                    case PasswordBox pwdBox:
                        pwdBox.SelectAll();
                        elementToGetFocus = pwdBox;
                        break;
                }
                elementToGetFocus?.Focus();

            }
        }
    }
}
