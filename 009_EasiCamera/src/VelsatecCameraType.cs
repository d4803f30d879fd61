using System;

namespace EasiCamera
{
    /// <summary>
    /// 需要检测的设备列表
    /// </summary>
    [Flags]
    public enum VelsatecCameraType
    {
        /// <summary>
        /// Each camera model has its own bit, so a set of models to detect can be combined. For
        /// example, SC01 | SC03 gives 0x0005. New models must use the next unused bit.
        /// </summary>
        None = 0,

        /// <summary>
        /// SC01
        /// </summary>
        SC01 = 0x0001,

        /// <summary>
        /// SC02
        /// </summary>
        SC02 = 0x0002,

        /// <summary>
        /// SC03
        /// </summary>
        SC03 = 0x0004,

        /// <summary>
        /// DCC3000
        /// </summary>
        SC05 = 0x0008,

        /// <summary>
        /// SC07
        /// </summary>
        SC07 = 0x0010,
        
        /// <summary>
        /// 幻盾F2摄像头
        /// </summary>
        F2Camera = 0x0020,

        /// <summary>
        /// SC03C
        /// </summary>
        SC03C = 0x0040,

        /// <summary>
        /// 幻盾F3摄像头
        /// </summary>
        F3Camera = 0x0080,

        /// <summary>
        /// Sc08
        /// </summary>
        SC08_USB = 0x0100,

        /// <summary>
        /// SC15
        /// </summary>
        SC15 = 0x0200,

        /// <summary>
        /// sc20_Ar
        /// </summary>
        SC20 = 0x0400,
        
        /// <summary>
        /// SC06
        /// </summary>
        SC06 = 0x0800,

        /// <summary>
        /// F6Camera
        /// </summary>
        F6Camera = 0x1000,

        /// <summary>
        /// SC07E
        /// </summary>
        SC07E = 0x2000,

        /// <summary>
        /// F6F98Camera
        /// </summary>
        F6F98Camera = 0x4000,

        /// <summary>
        /// sc07f
        /// </summary>
        SC07F = 0x8000,

        /// <summary>
        /// The next free bit after this one is 0x20000.
        /// </summary>
        SC13 = 0x10000,
        CamSmall = 0x20000,
        CamUSB = 0x40000,
        Cam90Orientation = 0x80000,
        Cam180Orientation = 0x100000,
        Cam270Orientation = 0x200000,
        CameraPlusF720 = 0x400000,
        CameraPlusF980 = 0x800000,
        VelsatecHalfUsbCamera = 0x1000000,
        Visualizer = 0x2000000,
        CCameraTwo = 0x8000000,
        DCameraTwo = 0x10000000,
        A5Camera = 0x20000000,
        A6Camera = 0x40000000,
        VisualizerPro = 0x4000000,
    }
}
