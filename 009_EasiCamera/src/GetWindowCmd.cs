/*
 * Relationship commands for the Win32 GetWindow call, as uint values from 0 to 6.
 */
namespace EasiCamera
{
    public enum GetWindowCmd : uint
    {
        GwHwndfirst = 0,
        GwHwndlast = 1,
        GwHwndnext = 2,
        GwHwndprev = 3,
        GwOwner = 4,
        GwChild = 5,
        GwEnabledpopup = 6
    }
}
