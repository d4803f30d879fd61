// Stand-in for the maker's Sytazo.RemoteObject.RemoteAttribute: marks a MarshalByRefObject class that
// the remote host publishes.
using System;

namespace Sytazo.RemoteObject
{
    /// <summary>
    /// The host publishes each class with this attribute over IPC, under the class's full name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RemoteAttribute : Attribute
    {
    }
}
