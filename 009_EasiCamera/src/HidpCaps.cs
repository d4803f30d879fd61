/*
 * Managed layout of the Windows HIDP_CAPS record, which reports a HID device's usage, report byte
 * lengths and capability counts.
 */
using System;
using System.Runtime.InteropServices;

namespace EasiCamera
{
        public struct HidpCaps
        {
            public UInt16 Usage;
            public UInt16 UsagePage;
            /// <summary>
            /// These report lengths are in bytes and size the buffers for input, output and feature
            /// reports.
            /// </summary>
            public UInt16 InputReportByteLength;
            public UInt16 OutputReportByteLength;
            public UInt16 FeatureReportByteLength;

            /// <summary>
            /// ByValArray with SizeConst 17 marshals exactly 17 inline UInt16 values, which keeps
            /// the fields after it at their native offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 17)]
            public UInt16[] Reserved;

            public UInt16 NumberLinkCollectionNodes;
            public UInt16 NumberInputButtonCaps;
            public UInt16 NumberInputValueCaps;
            public UInt16 NumberInputDataIndices;
            public UInt16 NumberOutputButtonCaps;
            public UInt16 NumberOutputValueCaps;
            public UInt16 NumberOutputDataIndices;
            public UInt16 NumberFeatureButtonCaps;
            public UInt16 NumberFeatureValueCaps;
            public UInt16 NumberFeatureDataIndices;
        }
}
