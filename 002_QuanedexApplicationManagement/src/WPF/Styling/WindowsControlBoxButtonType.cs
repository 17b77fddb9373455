namespace Quanedex.ApplicationManagement.WPF.Styling
{
    /// <summary>
    /// The caption button a content control shows in the borderless main window.
    /// </summary>
    public enum WindowsControlBoxButtonType
    {
        None,
        Close,
        Minimize,
    }
}
