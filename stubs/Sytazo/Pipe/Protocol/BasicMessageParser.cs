// Stand-in for the maker's Sytazo.Pipe.Protocol loader and parser. A payload is the message id
// (Int32, little-endian) followed by the body; ids map to the types loaded from an assembly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Sytazo.IO;

namespace Sytazo.Pipe.Protocol
{
    public interface IMessageLoader
    {
        bool TryLoad(Assembly assembly);

        bool TryGetType(int id, out Type type);
    }

    public class MessageLoader : IMessageLoader
    {
        private readonly Dictionary<int, Type> _types = new Dictionary<int, Type>();

        public bool TryLoad(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(x => !x.IsAbstract && typeof(IMessage).IsAssignableFrom(x)))
            {
                var attribute = type.GetCustomAttribute<MessageAttribute>();
                if (attribute != null)
                {
                    _types[attribute.Id] = type;
                }
            }
            return _types.Count > 0;
        }

        public bool TryGetType(int id, out Type type) => _types.TryGetValue(id, out type);
    }

    public interface IMessageParser
    {
        void SetLoader(IMessageLoader loader);

        byte[] ParseData(IMessage message);

        IMessage ParseMessage(byte[] data);
    }

    public class BasicMessageParser : IMessageParser
    {
        private IMessageLoader _loader;

        public void SetLoader(IMessageLoader loader)
        {
            _loader = loader;
        }

        public byte[] ParseData(IMessage message)
        {
            var id = message.GetType().GetCustomAttribute<MessageAttribute>().Id;
            return BitConverter.GetBytes(id).Concat(message.ToBinary()).ToArray();
        }

        /// <summary>
        /// Returns null for a payload too short to hold an id, an id no loaded type has, or a
        /// body that does not deserialise.
        /// </summary>
        public IMessage ParseMessage(byte[] data)
        {
            if (data.Length < sizeof(int))
            {
                return null;
            }
            var id = BitConverter.ToInt32(data, 0);
            if (!_loader.TryGetType(id, out var type))
            {
                Log.Warn($"Unknown message id {id}.");
                return null;
            }
            var message = (IMessage)Activator.CreateInstance(type);
            try
            {
                message.FromBinary(data.Skip(sizeof(int)).ToArray());
            }
            catch (SerializationException ex)
            {
                Log.Warn($"Message {id} has a bad body.", ex);
                return null;
            }
            return message;
        }
    }
}
