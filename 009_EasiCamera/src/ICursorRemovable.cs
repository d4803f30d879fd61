/*
 * Lets an element drop its eraser cursor and skip the next hover event.
 */
namespace EasiCamera
{
    public interface ICursorRemovable
    {
        bool IgnoreNextHover { get; set; }
        void RemoveEraserCursor();
    }
}
