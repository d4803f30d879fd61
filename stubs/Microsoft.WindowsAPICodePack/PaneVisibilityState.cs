// Stand-in for the Windows API Code Pack's explorer browser pane states (Microsoft.WindowsAPICodePack.Controls): only the value EasiCamera names.
namespace Microsoft.WindowsAPICodePack.Controls
{
    public enum PaneVisibilityState
    {
        DoNotCare
    }
}
