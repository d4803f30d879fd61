/*
 * An action that is invoked with one integer parameter.
 */
namespace EasiCamera
{
    public interface IWindowMessageAction
    {
        void Execute(int param);
    }
}
