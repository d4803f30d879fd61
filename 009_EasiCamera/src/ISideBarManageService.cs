/*
 * Shows, hides and selects items in the sidebar, and reports its width.
 */
namespace EasiCamera
{
    public interface ISideBarManageService
    {
        void ShowSideBar();

        void HideSideBar();

        void SelectPictureItems();

        double SideBarWidth { get; }
    }
}
