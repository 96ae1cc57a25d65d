/*
 * Collects the validation errors reported under an element into a read-only attached Errors
 * collection on that element while IsEnabled is true there. WPF raises Validation.Error only for
 * bindings with NotifyOnValidationError set, and the event bubbles up to the element that holds
 * the handler. The first error creates the collection; later Added and Removed events change that
 * same instance in place, so bindings to Errors can follow its collection change notifications.
 * Errors stays null until the first error arrives.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace FTM.Shared.Controls.WPFAttachedProperties
{
    public static class ValidationErrorsAggregatorAttachedProperties
    {
        #region IsValidationErrorsTrackingEnabled Attached Property

        /// <summary>
        /// DependencyProperty for IsEnabled property.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(ValidationErrorsAggregatorAttachedProperties),
                new PropertyMetadata(OnIsEnabledPropertyChanged));

        public static bool GetIsEnabled(DependencyObject obj) => (bool)obj.GetValue(IsEnabledProperty);

        public static void SetIsEnabled(DependencyObject obj, bool value) => obj.SetValue(IsEnabledProperty, value);

        /// <summary>
        /// True adds the bubbling error handler and false removes it; because the handler is a
        /// static method, removal matches the delegate that was added.
        /// </summary>
        private static void OnIsEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            if ((bool)e.NewValue)
            {
                Validation.AddErrorHandler(element, Element_OnValidationError);
            }
            else
            {
                Validation.RemoveErrorHandler(element, Element_OnValidationError);
            }
        }

        #endregion

        private static void Element_OnValidationError(object sender, ValidationErrorEventArgs e)
        {
            var uiElement = (UIElement)sender;
            // Reuses the stored collection so all events update one instance; only the first
            // event, when nothing is stored yet, creates a new one.
            var errors = (ObservableCollectionEx<ValidationError>)GetErrors(uiElement) ?? new ObservableCollectionEx<ValidationError>();
            if (e.Action == ValidationErrorEventAction.Added)
                errors.Add(e.Error);
            else if (e.Action == ValidationErrorEventAction.Removed)
                errors.Remove(e.Error);
            // On the first error this stores the new collection; afterwards it stores the same
            // instance again.
            SetErrors(uiElement, errors);
        }

        #region Errors Attached Property

        /// <summary>
        /// The key is private, so only this class can write Errors, while bindings and outside code
        /// can still read it.
        /// </summary>
        private static readonly DependencyPropertyKey ErrorsPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("Errors", typeof(IEnumerable<ValidationError>),
                typeof(ValidationErrorsAggregatorAttachedProperties), new PropertyMetadata(null));

        public static readonly DependencyProperty ErrorsProperty = ErrorsPropertyKey.DependencyProperty;

        /// <summary>
        /// Returns null until the first error has been collected on the element.
        /// </summary>
        public static IEnumerable<ValidationError> GetErrors(DependencyObject obj) => (ObservableCollectionEx<ValidationError>)obj.GetValue(ErrorsProperty);

        private static void SetErrors(DependencyObject obj, IEnumerable<ValidationError> value) => obj.SetValue(ErrorsPropertyKey, value);

        #endregion
    }
}
