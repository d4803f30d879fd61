using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace EasiCamera.Tests.Communication
{
    /// <summary>
    /// An object for one of 009's service interfaces whose implementation is in a part not in the
    /// build: members answer the values given by name (else their default), and calls are kept.
    /// </summary>
    internal class Fake<T> : RealProxy
    {
        private readonly IDictionary<string, object> _values;

        public Fake(IDictionary<string, object> values = null) : base(typeof(T))
        {
            _values = values ?? new Dictionary<string, object>();
        }

        public ConcurrentQueue<string> Calls { get; } = new ConcurrentQueue<string>();

        public T Object => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            Calls.Enqueue(string.Join(" ", new[] { call.MethodName }.Concat(call.Args)));
            var type = ((MethodInfo)call.MethodBase).ReturnType;
            if (!_values.TryGetValue(call.MethodName.Replace("get_", ""), out var value) && type.IsValueType && type != typeof(void))
            {
                value = Activator.CreateInstance(type);
            }
            return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
    }

    internal static class Ec
    {
        /// <summary>
        /// Fills one of EC's services, as the shell does at start.
        /// </summary>
        public static void Set(string name, object service)
        {
            typeof(EC).GetProperty(name).SetValue(null, service);
        }
    }
}
