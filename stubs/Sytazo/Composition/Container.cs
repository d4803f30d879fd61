// Stand-in for the maker's Sytazo.Composition.Container: one shared instance per registered type
// (MefContainerAdapter, the one the program sets, is the same container).
using System;
using System.Collections.Generic;

namespace Sytazo.Composition
{
    public class Container
    {
        private readonly Dictionary<Type, Lazy<object>> _entries = new Dictionary<Type, Lazy<object>>();

        public static Container Current { get; set; } = new Container();

        /// <summary>
        /// Registers a factory; it runs once, at the first <see cref="Get{T}"/>.
        /// </summary>
        public void Set<T>(Func<T> factory)
        {
            lock (_entries)
            {
                _entries[typeof(T)] = new Lazy<object>(() => factory());
            }
        }

        public void Set<T>(T instance)
        {
            Set(() => instance);
        }

        /// <summary>
        /// The shared instance of <typeparamref name="T"/>, or its default when none is registered.
        /// </summary>
        public T Get<T>()
        {
            Lazy<object> entry;
            lock (_entries)
            {
                _entries.TryGetValue(typeof(T), out entry);
            }

            return entry == null ? default(T) : (T)entry.Value;
        }
    }

    public class MefContainerAdapter : Container
    {
    }
}
