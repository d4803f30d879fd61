// Stand-in for the maker's dialog provider (Sytazo.EasiUI.Controls.EasiDialogProvider): only the members EasiCamera calls; the show methods are the extensions in DialogProviderExtensions.cs.
using Sytazo.Windows.Notifications;

namespace Sytazo.EasiUI.Controls
{
    public class EasiDialogProvider : IDialogProvider
    {
    }
}
