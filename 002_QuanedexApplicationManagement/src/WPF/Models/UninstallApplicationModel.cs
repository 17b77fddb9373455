/*
 * Wraps one item of the worker's application list for the uninstall screen. The product name falls
 * back to the application key, and CreateApplying always yields an Uninstall for the item's path,
 * with no target version, carrying the ignored running applications when application info exists.
 */
using Quanedex.ApplicationManagement.Ipc;

namespace Quanedex.ApplicationManagement.WPF.Models
{
    /// <summary>
    /// An installed application as the worker lists it, to be uninstalled.
    /// </summary>
    public class UninstallApplicationModel
    {
        private readonly ListApplicationsResponseItemType _item;

        public UninstallApplicationModel(ListApplicationsResponseItemType item)
        {
            _item = item;
        }

        public string ProductName => _item.ApplicationInfo?.Product ?? _item.Application;

        public string RootPath => _item.TargetPath;

        public ApplyingModel CreateApplying() => new(_item.Application, ProductName, _item.TargetPath, UpdateAction.Uninstall)
        {
            IgnoredRunningApplications = _item.ApplicationInfo?.IgnoredRunningApplications,
        };
    }
}
