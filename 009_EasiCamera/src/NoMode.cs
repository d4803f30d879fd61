/*
 * Defines a temporary, ignored mode and a separate subtype that type checks can tell apart.
 */
using Sytazo.Paint.Framework;

namespace EasiCamera
{
    public class NoMode : Mode
    {
        public NoMode() : base(new ModeSettings(isTemporary:true,isIgnore:true))
        {
        }
    }

    public class UnvisibleNoMode : NoMode
    {
    }
}
