// Stand-in for the maker's Sytazo.IO.BytesBuilder: builds a frame as an Int32 length
// (little-endian, BitConverter) followed by the bytes.
using System;
using System.Collections.Generic;

namespace Sytazo.IO
{
    public class BytesBuilder
    {
        private readonly List<byte> _bytes = new List<byte>();

        public void AppendWithLength(byte[] data)
        {
            _bytes.AddRange(BitConverter.GetBytes(data.Length));
            _bytes.AddRange(data);
        }

        public byte[] ToBytes() => _bytes.ToArray();
    }
}
