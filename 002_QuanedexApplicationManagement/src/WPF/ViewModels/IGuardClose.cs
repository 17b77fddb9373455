namespace Quanedex.ApplicationManagement.WPF.ViewModels
{
    /// <summary>
    /// A screen that decides whether the main window may close now.
    /// </summary>
    public interface IGuardClose
    {
        bool CanClose();
    }
}
