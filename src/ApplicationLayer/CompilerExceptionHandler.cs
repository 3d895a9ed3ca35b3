/*
 * Reports a compilation failure: each Element among the exception's nodes is registered with the
 * compiler under the exception's error class, and the error data built from the exception goes to
 * the main view's status message.
 */
using System.Linq;
using Owen.Compiling;
using Nevron.Dom;

namespace ProgramRelayFBD.ApplicationLayer
{
    public sealed class CompilerExceptionHandler
    {
        private readonly IFormView _mainView;

        public CompilerExceptionHandler(IFormView mainView)
        {
            _mainView = mainView;
        }

        public void Handle(CompilerException ex, ICompiler compiler)
        {
            var errorClass = ex.ErrorClass;
            foreach (var el in ex.Nodes.OfType<Element>())
            {
                compiler.AddElementWithError(el, errorClass);
            }

            _mainView.SetStatusMessage(ex.CreateErrorData());
        }
    }
}
