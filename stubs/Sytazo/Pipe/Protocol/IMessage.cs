// Stand-in for the maker's Sytazo.Pipe.Protocol message types: a message is an id (from its
// [Message] attribute) and a body (ToBinary/FromBinary).
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Sytazo.Pipe.Protocol
{
    public interface IMessage
    {
        byte[] ToBinary();

        void FromBinary(byte[] data);
    }

    /// <summary>
    /// Gives a message type its id on the wire.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class MessageAttribute : Attribute
    {
        public MessageAttribute(int id)
        {
            Id = id;
        }

        public int Id { get; }
    }

    /// <summary>
    /// A message whose body is the DataContract JSON of the message itself.
    /// </summary>
    [DataContract]
    public abstract class JsonBodyMessage : IMessage
    {
        public byte[] ToBinary()
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(GetType()).WriteObject(stream, this);
                return stream.ToArray();
            }
        }

        public void FromBinary(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                var read = new DataContractJsonSerializer(GetType()).ReadObject(stream);
                for (var type = GetType(); type != typeof(JsonBodyMessage); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        field.SetValue(this, field.GetValue(read));
                    }
                }
            }
        }
    }

    public class MessageEventArgs : EventArgs
    {
        public MessageEventArgs(string from, IMessage message)
        {
            From = from;
            Message = message;
        }

        public string From { get; }

        public IMessage Message { get; }
    }

    public class MessageEventArgs<T> : EventArgs where T : IMessage
    {
        public MessageEventArgs(string from, T message)
        {
            From = from;
            Message = message;
        }

        public string From { get; }

        public T Message { get; }
    }

    public interface IMessageClient
    {
    }

    public interface IMessagePipe
    {
    }

    public interface IMessageSession
    {
    }
}
