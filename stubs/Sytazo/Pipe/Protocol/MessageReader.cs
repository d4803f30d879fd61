// Stand-in for the maker's Sytazo.Pipe.Protocol frame reader: joins the chunks TCP delivers and
// cuts them into frames of an Int32 length (little-endian) and that many bytes.
using System;
using System.Collections.Generic;

namespace Sytazo.Pipe.Protocol
{
    public interface IMessageReader
    {
        IEnumerable<MessageFrame> Read(byte[] data);
    }

    public class MessageFrame
    {
        public MessageFrame(byte[] messageData)
        {
            MessageData = messageData;
        }

        public byte[] MessageData { get; }
    }

    public class MessageReader : IMessageReader
    {
        private readonly List<byte> _buffer = new List<byte>();

        /// <summary>
        /// Returns the frames completed by this chunk, or null when none is; the rest is kept for
        /// the next call. Empty frames (the heartbeat) are skipped.
        /// </summary>
        public IEnumerable<MessageFrame> Read(byte[] data)
        {
            _buffer.AddRange(data);
            var frames = new List<MessageFrame>();
            while (_buffer.Count >= sizeof(int))
            {
                var length = BitConverter.ToInt32(_buffer.GetRange(0, sizeof(int)).ToArray(), 0);
                if (_buffer.Count < sizeof(int) + length)
                {
                    break;
                }
                if (length > 0)
                {
                    frames.Add(new MessageFrame(_buffer.GetRange(sizeof(int), length).ToArray()));
                }
                _buffer.RemoveRange(0, sizeof(int) + length);
            }
            return frames.Count > 0 ? frames : null;
        }
    }
}
