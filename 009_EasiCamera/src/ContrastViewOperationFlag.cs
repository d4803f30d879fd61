/*
 * Zoom, rotate and element stretch actions for a view, with None at 0 as the default.
 */
namespace EasiCamera
{
    public enum ContrastViewOperationFlag
    { 
        None,

        ZoomIn,

        ZoomOut,

        RotateLeft,

        RotateRight,

        ElementUniform,

        ElementFill,
    }
}
