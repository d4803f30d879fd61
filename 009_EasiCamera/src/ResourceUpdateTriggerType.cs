/*
 * Auto marks background updates and Manual marks updates the user triggers.
 */
namespace EasiCamera
{
    public enum ResourceUpdateTriggerType
    {
        Auto = 0,
        Manual = 1
    }
}
