/*
 * Mirrors the Windows HIDD_ATTRIBUTES record: byte size, vendor id, product id and version number.
 */
using System;

namespace EasiCamera
{
    public struct HiddAttributes
    {
        public Int32 Size;
        public UInt16 VendorId;
        public UInt16 ProductId;
        public UInt16 VersionNumber;
    }
}
