/*
 * Code-behind for the main window: it binds the window to the current ViewManager.Model and swaps
 * the binding whenever the model changes. It also handles dragging, minimizing, closing and
 * re-centering, and lets the current model refuse to close.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Quanedex.ApplicationManagement.WPF.ViewModels;

namespace Quanedex.ApplicationManagement.WPF
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

            // Keeps the binding in step with later model swaps.
            ViewManager.ModelChanged += (_, _) => DataContext = ViewManager.Model;
            DataContext = ViewManager.Model;
        }

        private void MainWindow_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // DragMove only works while the left button is held, hence the button check.
                DragMove();
            }
        }

        private void Minimize_OnClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MainWindow_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var screenHeight = SystemParameters.WorkArea.Height;
            var screenWidth = SystemParameters.WorkArea.Width;
            // Centers on the work area, e.g. height 1040 and window 600 gives Top 220.
            Top = (screenHeight - ActualHeight)/2;
            Left = (screenWidth - ActualWidth)/2;
        }

        private void MainWindow_OnClosing(object? sender, CancelEventArgs e)
        {
            // Only a model implementing IGuardClose can veto closing.
            if (DataContext is IGuardClose guard && !guard.CanClose())
            {
                e.Cancel = true;
            }
        }

        private void MainWindow_OnContentRendered(object sender, EventArgs e)
        {
            // Fixes artifacts when the window is shown on the initial frame.
            InvalidateMeasure();
        }
    }
}
