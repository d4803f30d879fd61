/*
 * Sidebar state flags, one bit each, from Hidden at 0x01 to FullScreenSidebar at 0x40.
 */
using System;

namespace EasiCamera
{
    [Flags]
    public enum SidebarStatus
    {
        None = 0,

        Hidden = 0x01,

        Normal = 0x02,

        InsertToEn = 0x04,

        Export = 0x08, // 这个状态只有“裁剪照片/裁剪小件照片”过程中才能用到，完成之后，状态就会被取消，恢复上一个状态

        ContrastView = 0x10,
        Sweep = 0x20,
        FullScreenSidebar = 0x40,
    }
}
