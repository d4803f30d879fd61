/*
 * Lists the kinds of slide operation, numbered from zero in declaration order.
 */
namespace EasiCamera.Business
{
    public enum SlideOperationType
    {
        Normal,
        ContrastView,
        Sc07,
        ImageEnhance,
        TimeLapsePhotoCaptured,
    }
}
