/*
 * Minimal toolbar contract that offers only Show and Hide.
 */
namespace EasiCamera
{
    public interface IDisplayToolBar
    {
        void Show();

        void Hide();
    }
}
