/*
 * Access point for the main UI pieces: sidebar manager, display toolbar, main grid, zoom slider
 * visibility, and a focus cursor shown at a touch point.
 */
using System.Windows;
using System.Windows.Controls;

namespace EasiCamera
{
    public interface IUiService
    {
        ISideBarManageService SideBarManager { get; set; }

        void ShowZoomSlider();

        void HideZoomSlider();

        IDisplayToolBar DisplayToolBar { get; set; }

        Grid TheMainGrid { get; }

        void ShowFocusCursor(FrameworkElement touchTargetElement, Point touchPoint);
    }
}
