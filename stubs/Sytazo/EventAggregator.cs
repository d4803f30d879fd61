// Stand-in for the maker's Sytazo.EventAggregator: named events that parts publish and subscribe to.
using System;
using System.Collections.Generic;

namespace Sytazo
{
    public class EventAggregator
    {
        private readonly Dictionary<string, EventHandler> _handlers = new Dictionary<string, EventHandler>();

        public void Subscribe(string name, EventHandler handler)
        {
            lock (_handlers)
            {
                _handlers.TryGetValue(name, out var current);
                _handlers[name] = current + handler;
            }
        }

        public void Unsubscribe(string name, EventHandler handler)
        {
            lock (_handlers)
            {
                if (_handlers.TryGetValue(name, out var current))
                {
                    _handlers[name] = current - handler;
                }
            }
        }

        /// <summary>
        /// Calls every handler subscribed to <paramref name="name"/>, on the caller's thread.
        /// </summary>
        public void Publish(string name)
        {
            EventHandler handler;
            lock (_handlers)
            {
                _handlers.TryGetValue(name, out handler);
            }

            handler?.Invoke(this, EventArgs.Empty);
        }
    }
}
