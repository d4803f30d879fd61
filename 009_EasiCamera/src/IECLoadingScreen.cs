/*
 * Extends ILoadingScreen with a visibility check and a Show that attaches to a given window.
 */
using Sytazo.Windows;
using System.Windows;

namespace EasiCamera
{
    public interface IECLoadingScreen : ILoadingScreen
    {
        bool IsShowingLoadingScreen();

        void Show(string loadingMessage, string hint, Window windowToAttach);
    }
}
