/*
 * Adds to Parameter an optional verification callback that Verify runs on demand. The callback is
 * set internally, carried over by Clone, and cleared by Dispose or by the finalizer. The callback
 * and the disposed flag are not serialized, so a deserialized instance has no callback until
 * SetVerifyMethod is called again.
 */
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    [Serializable]
    public class ParameterEx : Parameter, IDisposable
    {
        [NonSerialized]
        private MethodInvoker verifyMethod;

        [NonSerialized]
        private bool disposed;
        public ParameterEx() { }
        public ParameterEx(string name, Type type, int index, string description)
            : base(name, type, index, description, false)
        { }

        internal void SetVerifyMethod(MethodInvoker method)
        {
            this.verifyMethod = method;
        }

        public void Verify()
        {
            // The delegate is copied to a local first, so the null check and the call use the same
            // delegate.
            var method = this.verifyMethod;
            if (method != null)
            {
                method();
            }
        }

        public override object Clone()
        {
            var obj = base.Clone() as ParameterEx;
            obj.verifyMethod = this.verifyMethod;
            return obj;
        }

        private void Dispose(bool disposing)
        {
            // A second Dispose call returns here, so the callback is cleared only once.
            if (this.disposed)
                return;
            this.verifyMethod = null;
            this.disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~ParameterEx()
        {
            Dispose(false);
        }
    }
}
