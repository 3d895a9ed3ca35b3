using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD.PresentationLayer
{
    /// <summary>
    /// Brings the user program up to date after an edit: the project is compiled into memory, which refreshes the
    /// resource indicators, and each failure of the compilation goes to the message sender, which shows it.
    /// </summary>
    internal sealed class PresenterFirmwareUpdate
    {
        private readonly Func<Exception, CancellationToken, BaseCompiler, bool> _messageSender;

        /// <param name="messageSender">Shows a failure of the compilation; true when it did.</param>
        public PresenterFirmwareUpdate(Func<Exception, CancellationToken, BaseCompiler, bool> messageSender)
        {
            _messageSender = messageSender;
        }

        /// <summary>True when the program compiled; false when there is no program or its device is not known.</summary>
        /// <param name="owner">The window the update is asked from.</param>
        public async Task<bool> UpdateProgramAsync(RequestWriteProjectToDevice request, IWin32Window owner, CancellationToken cancellationToken)
        {
            if (request.Project?.Project == null || request.DescriptorProxy.GetDeviceDescription() == null)
                return false;

            var compiler = request.Project.CreateCompiler();
            try
            {
                await request.Project.BuildAsync(compiler, cancellationToken).WithAggregatedExceptions();
                return true;
            }
            catch (AggregateException exception)
            {
                exception.Flatten().Handle(item => _messageSender(item, cancellationToken, compiler));
                return false;
            }
        }
    }
}
