/*
 * Wraps a constructor delegate. Resolve builds a new object on every call, while ResolveSelf
 * builds one on first use and returns that object afterwards.
 */
using System;

namespace ProgramRelayFBD.Factories
{
    internal sealed class ObjectResolver<T>
        where T:class
    {
        private T _obj;
        private readonly Func<T> _funcCtor;

        public ObjectResolver(Func<T> funcCtor)
        {
            if (funcCtor == null)
            {
                throw new ArgumentNullException(nameof(funcCtor));
            }
            _funcCtor = funcCtor;
        }

        internal T Resolve()
        {
            return _funcCtor();
        }

        internal T ResolveSelf()
        {
            // A null result is not kept, so the delegate runs again on the next call.
            return _obj ?? (_obj = Resolve());
        }
    }
}
