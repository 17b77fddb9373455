using System.Windows;
using System.Windows.Controls;

namespace Quanedex.ApplicationManagement.WPF
{
    /// <summary>
    /// Makes a PasswordBox's password bindable: BoundPassword follows what the user types, and a
    /// value set from the view model is shown. The default is "", so that a bound value of null
    /// (an empty password in the view model) still runs the callback that attaches the handler.
    /// </summary>
    public static class PasswordBoxAssistant
    {
        public static readonly DependencyProperty BoundPasswordProperty = DependencyProperty.RegisterAttached(
            "BoundPassword", typeof(string), typeof(PasswordBoxAssistant),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, BoundPasswordChanged));

        public static string? GetBoundPassword(DependencyObject element) => (string?)element.GetValue(BoundPasswordProperty);

        public static void SetBoundPassword(DependencyObject element, string? value) => element.SetValue(BoundPasswordProperty, value);

        private static void BoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not PasswordBox box)
            {
                return;
            }

            box.PasswordChanged -= PasswordChanged;
            if (box.Password != (string?)e.NewValue)
            {
                box.Password = (string?)e.NewValue ?? "";
            }

            box.PasswordChanged += PasswordChanged;
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            SetBoundPassword(box, box.Password);
        }
    }
}
