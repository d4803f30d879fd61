// Stand-in for the maker's Sytazo.Pipe.Protocol handler loader: creates one instance of each
// handler class carrying the marker and keys it by the message type of its generic
// handler interface (TMessage, TSession).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Pipe.Protocol
{
    public interface IMessageHandler
    {
    }

    public interface IMessageHandlerLoader
    {
        bool TryLoad(IEnumerable<Type> types);

        bool TryGetHandler(IMessage message, out IMessageHandler handler);
    }

    public class MessageHandlerLoader<THandlerMarker, TSession> : IMessageHandlerLoader
    {
        private readonly Dictionary<Type, IMessageHandler> _handlers = new Dictionary<Type, IMessageHandler>();

        public bool TryLoad(IEnumerable<Type> types)
        {
            foreach (var type in types.Where(x => x.IsClass && !x.IsAbstract && !x.ContainsGenericParameters
                && typeof(THandlerMarker).IsAssignableFrom(x) && typeof(IMessageHandler).IsAssignableFrom(x)))
            {
                var handler = (IMessageHandler)Activator.CreateInstance(type, true);
                foreach (var arguments in type.GetInterfaces().Where(x => x.IsGenericType).Select(x => x.GetGenericArguments()))
                {
                    if (arguments.Length == 2 && arguments[1] == typeof(TSession) && typeof(IMessage).IsAssignableFrom(arguments[0]))
                    {
                        _handlers[arguments[0]] = handler;
                    }
                }
            }
            return _handlers.Count > 0;
        }

        public bool TryGetHandler(IMessage message, out IMessageHandler handler) => _handlers.TryGetValue(message.GetType(), out handler);
    }
}
