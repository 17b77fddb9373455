/*
 * Hands out one frozen bitmap per application name, cached by name across all three Get overloads.
 * Names listed in ImageNames get their mapped resource file, and every other name gets the default
 * logo.png. Objects that carry the same name share the cached image.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Media;

namespace Quanedex.ApplicationManagement.WPF
{
    public static class CommonApplicationIcons
    {
        private const string DefaultNonExistantApplicationName = "$nonExistantApplicationName";

        public static readonly Dictionary<string, string> ImageNames = new()
        {
            [CommonApplications.ApplicationManagementWin.Name] = "logo-setup.png",
            [CommonApplications.ApplicationManagementLinux.Name] = "logo-setup.png",
        };

        // WPF requires everything to run on the UI thread, so this shouldn't suffer contention issues either.
        public static readonly ConcurrentDictionary<string, ImageSource> Cache = new ConcurrentDictionary<string, ImageSource>();

        public static ImageSource Get(string? appName)
        {
            // A null name maps to a sentinel key, so it yields the default logo and is cached once
            // like any unknown name.
            return Cache.GetOrAdd(appName ?? DefaultNonExistantApplicationName, CreateImageSource);
        }

        public static ImageSource Get(CommonApplications.CommonApplication app)
        {
            return Cache.GetOrAdd(app.Name, CreateImageSource);
        }

        public static ImageSource Get(SetupDeployment.DeploymentConfiguration.DeploymentApp app)
        {
            return Cache.GetOrAdd(app.Name, CreateImageSource);
        }

        private static ImageSource CreateImageSource(string appName)
        {
            string? imageName;
            // For example, both setup application names resolve to logo-setup.png.
            if (ImageNames.TryGetValue(appName, out imageName))
            {
                var image = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/ApplicationManagement;component/Resources/" + imageName));
                // Freezing makes the image immutable, so the single cached instance can be shared
                // by every caller, including other threads.
                image.Freeze();
                return image;
            }
            else
            {
                var image = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/ApplicationManagement;component/Resources/logo.png"));
                image.Freeze();
                return image;
            }
        }
    }
}
