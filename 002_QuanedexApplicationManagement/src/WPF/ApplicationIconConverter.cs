using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using Quanedex.ApplicationManagement.WPF.Models;

namespace Quanedex.ApplicationManagement.WPF
{
    /// <summary>
    /// The icon of an application model: the image or icon its appInfo.xml names, else the known
    /// application's logo.
    /// </summary>
    public class ApplicationIconConverter : IValueConverter
    {
        public object? Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case InstalledApplicationModel { Target.ApplicationInfo: { } info } when info.IconImagePath != null:
                    return new BitmapImage(new Uri(Path.Combine(info.RootPath, info.IconImagePath)));
                case InstalledApplicationModel { Target.ApplicationInfo: { } info } when info.IconPath != null:
                    return WindowsIconUtil.GetIconImageSource(Path.Combine(info.RootPath, info.IconPath), info.IconIndex ?? 0);
                case InstalledApplicationModel app:
                    return CommonApplicationIcons.Get(app.Target.Application);
                case InstallableModel app:
                    return CommonApplicationIcons.Get(app.Name);
                default:
                    return CommonApplicationIcons.Get((string?)null);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
