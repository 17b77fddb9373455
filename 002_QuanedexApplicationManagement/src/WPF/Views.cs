/*
 * Switches the single current view model and loads native icons as frozen WPF images.
 * ViewManager.Show stores the model, raises ModelChanged on the dispatcher, then starts the model
 * if it is a task view model. The icon helpers turn a native icon handle into an image and then
 * destroy the handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Quanedex.ApplicationManagement.WPF.ViewModels;

namespace Quanedex.ApplicationManagement.WPF
{
    public static class ViewManager
    {
        public static event EventHandler ModelChanged;

        public static object Model { get; private set; }

        public static void Show(object viewModel)
        {
            Model = viewModel;
            // Invoke blocks until the handlers finish, so views switch before a task view model
            // starts. Without a current application the event is skipped, but the model is still
            // stored and started.
            Application.Current?.Dispatcher.Invoke(() => { ModelChanged?.Invoke(null, EventArgs.Empty); });

            if (viewModel is TaskViewModel taskViewModel)
            {
                taskViewModel.Start();
            }
        }
    }

    public static class WindowsIconUtil
    {
        [DllImport("user32.dll")]
        private static extern IntPtr LoadImage(IntPtr hinst, string lpszName, uint uType, int cxDesired, int cyDesired,
            uint fuLoad);

        public static ImageSource GetUacImageSource()
        {
            const uint imageIcon = 1;
            const uint oicWinlogo = 106;
            // The '#' prefix names the resource by number rather than by name; the requested size
            // follows the system icon metrics.
            var handle = LoadImage(IntPtr.Zero, $"#{oicWinlogo}", imageIcon, (int) SystemParameters.IconWidth,
                (int) SystemParameters.IconHeight,
                0);
            if (handle == IntPtr.Zero)
            {
                return null;
            }

            var source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(handle, Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            // Freezing makes the image immutable and usable from any thread; the native handle is
            // destroyed only after the image is built from it.
            source.Freeze();

            DestroyIcon(handle);

            return source;
        }

        // Extracts and returns an icon from a given library of icons
        [DllImport("shell32.dll")]
        private static extern int ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phiconLarge,
            IntPtr[] phiconSmall, uint nIcons);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public static ImageSource GetIconImageSource(string iconPath, int index)
        {
            var large = new IntPtr[1];
            // Asks for just the large icon at index; a count of zero or less means nothing was
            // extracted, so null is returned.
            var amount = ExtractIconEx(iconPath, index, large, null, 1);
            if (amount <= 0)
            {
                return null;
            }

            var source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(large[0], Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            source.Freeze();
            DestroyIcon(large[0]);
            return source;
        }
    }
}
