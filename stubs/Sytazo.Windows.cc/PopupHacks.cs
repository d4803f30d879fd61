// Stand-in for the maker's popup workaround (Sytazo.Windows.PopupHacks): only the members EasiCamera calls; it changes nothing.
namespace Sytazo.Windows
{
    public static class PopupHacks
    {
        public static void DisableSystemMenuPopupAlignment()
        {
        }
    }
}
