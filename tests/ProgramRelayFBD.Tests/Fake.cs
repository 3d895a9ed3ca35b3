using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace ProgramRelayFBD.Tests
{
    /// <summary>An outside party that answers what it is given, another such party where an interface is asked for, and the default of every other call.</summary>
    internal sealed class Fake : RealProxy
    {
        private readonly Dictionary<string, object> _answers;

        public Fake(Type type, Dictionary<string, object>? answers = null) : base(type) => _answers = answers ?? new Dictionary<string, object>();

        public static object Of(Type type) => new Fake(type).GetTransparentProxy();

        public static T Of<T>() => (T)Of(typeof(T));

        public static T Of<T>(Dictionary<string, object> answers) => (T)new Fake(typeof(T), answers).GetTransparentProxy();

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var type = ((MethodInfo)call.MethodBase).ReturnType;
            var value = _answers.TryGetValue(call.MethodName, out var answer) ? answer
                : type.IsInterface ? Of(type) : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
        }
    }
}
