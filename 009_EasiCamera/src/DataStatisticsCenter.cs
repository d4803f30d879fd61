/*
 * Holds one process-wide counter of operated images, readable and writable from anywhere.
 */
namespace EasiCamera
{
    public static class DataStatisticsCenter
    {
        public static int CountOfImageOperated { get; set; }
    }
}
