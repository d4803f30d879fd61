// Stand-in for the maker's ink-board engine (Sytazo.Paint.Framework): only the members EasiCamera calls; it draws nothing.
using System.Windows.Controls;

namespace Sytazo.Paint.Framework.Controls
{
    /// <summary>
    /// A button on a board element that takes touch as well as the mouse.
    /// </summary>
    public class InteractiveButton : Button
    {
    }
}
