/*
 * Defines an attached property that turns a content control into a window control-box button by
 * setting its content to a close or minimize symbol. Setting the property runs the callback, which
 * picks an icon-font glyph when the OS major version is 10 or higher and plain text characters
 * otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Quanedex.ApplicationManagement.WPF.Styling
{
    public static class WindowsControlBox
    {
        public static readonly DependencyProperty ButtonProperty = DependencyProperty.RegisterAttached(
            "Button", typeof(WindowsControlBoxButtonType), typeof(WindowsControlBox), new PropertyMetadata(WindowsControlBoxButtonType.None, ButtonPropertyChangedCallback));

        /// <summary>
        /// Targets that are not ContentControls are ignored. Because the default is None, assigning
        /// None to an unset element raises no change and runs nothing; any value other than Close
        /// or Minimize clears the content.
        /// </summary>
        private static void ButtonPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not ContentControl content || e.NewValue is not WindowsControlBoxButtonType buttonType)
            {
                return;
            }

            if (Environment.OSVersion.Version.Major >= 10)
            {
                content.FontFamily = new FontFamily("Segoe MDL2 Assets");
                content.Content = buttonType switch
                {
                    WindowsControlBoxButtonType.Close => "\uE106",
                    WindowsControlBoxButtonType.Minimize => "\uE949",
                    _ => ""
                };
            }
            else
            {
                content.Content = buttonType switch
                {
                    WindowsControlBoxButtonType.Close => "X",
                    WindowsControlBoxButtonType.Minimize => "_",
                    _ => ""
                };
            }
        }

        public static void SetButton(DependencyObject element, WindowsControlBoxButtonType value)
        {
            element.SetValue(ButtonProperty, value);
        }

        public static WindowsControlBoxButtonType GetButton(DependencyObject element)
        {
            return (WindowsControlBoxButtonType)element.GetValue(ButtonProperty);
        }
    }
}
