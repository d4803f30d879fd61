/*
 * Maps a window-message function key to an action by scanning this assembly for classes marked
 * with WindowMessageAttribute.
 */
using System;
using System.Reflection;

namespace EasiCamera
{
    /// <summary>
    /// At most one per class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class WindowMessageAttribute : Attribute
    {
        public int FunctionKey { get; set; }
    }

    public static class MessageItemFactory
    {
        /// <summary>
        /// Each call scans every type again and creates a new instance through the public
        /// parameterless constructor. It returns null when no class has a matching key, and with
        /// duplicate keys the one found first wins.
        /// </summary>
        public static IWindowMessageAction CreateMessageItem(int functionKey)
        {
            foreach (var type in Assembly.GetExecutingAssembly().GetTypes())
            {
                if (!Helpers.AttributeUtil<WindowMessageAttribute>.IsDefined(type, false)) continue;
                var messageAttr = Helpers.AttributeUtil<WindowMessageAttribute>.GetFirstCustomAttribute(type, false);
                if (messageAttr == null || messageAttr.FunctionKey != functionKey) continue;
                var ctor = type.GetConstructor(Type.EmptyTypes);
                if (ctor == null) continue;
                return (IWindowMessageAction)ctor.Invoke(null);
            }

            return null;
        }
    }
}
