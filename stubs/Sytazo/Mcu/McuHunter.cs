// Stand-in for the maker's Sytazo.Mcu: the board MCU of an all-in-one machine, reached through the
// maker's own transport. No MCU is here: none is found (so none is of the 7th generation), and
// writing or reading one throws.
using System;

namespace Sytazo.Mcu
{
    public class McuDevice
    {
    }

    public static class McuHunter
    {
        public static bool FindMcu()
        {
            return GetOrFindMcu() != null;
        }

        public static McuDevice GetOrFindMcu()
        {
            return null;
        }

        public static void Write(byte[] data)
        {
            throw new InvalidOperationException("No MCU found.");
        }

        public static void Read(int length, out byte[] data)
        {
            throw new InvalidOperationException("No MCU found.");
        }
    }

    public static class Generation7Helper
    {
        public static bool IsGeneration7Device(McuDevice mcu)
        {
            return false;
        }
    }
}
