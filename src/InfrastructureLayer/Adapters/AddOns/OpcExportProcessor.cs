/*
 * Answers an OPC add-on's request for the RS-485 device that acts as interface master. It also
 * lets the add-on show messages, notifications and error details through the shared FormPresenter.
 * HandleCommand routes GetSelfDeviceCommand to a handler that looks the device up among the
 * presenter's device options. The handler packs the device's name, address, translated variables
 * and byte and register order flags into a GetSelfDeviceResult, or returns an ErrorResult when no
 * such device exists.
 */
using AQteck.MessageBox;
using CommandProcessor;
using ProgramRelayFbd.Messages.Commands.Master;
using ProgramRelayFbd.Messages.CommandResults;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Properties;
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ProgramRelayFbd.Messages;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns
{
    /// <summary>
    /// Процессор для обработки команд от. плагина для OPC-сервера.
    /// </summary>
    [Export("OpcExport", typeof(ICommandProcessor))]
    public sealed class OpcExportProcessor : BaseCommandProcessor
    {
        private readonly FormPresenter _mainPresenter;

        public OpcExportProcessor(FormPresenter mainPresenter) : base(null)
        {
            this._mainPresenter = mainPresenter;
        }

        /// <inheritdoc cref="FormPresenter.ShowMessage(string, MessageBoxButtons, Image, IWin32Window, IHyperLinkProcessor)" />
        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null)
        {
            // Forwards every argument unchanged, including the null defaults for owner and
            // hyperLinkProcessor.
            return this._mainPresenter.ShowMessage(text, buttons, image, owner, hyperLinkProcessor);
        }

        /// <inheritdoc cref="FormPresenter.ShowNotification(string, string, Image)"/>
        public void ShowNotification(string title, string message, Image image)
        {
            this._mainPresenter.ShowNotification(title, message, image);
        }

        /// <inheritdoc cref="FormPresenter.ShowErrorMessageWithDetails(Exception, IWin32Window)" />
        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner)
        {
            this._mainPresenter.ShowErrorMessageWithDetails(exception, owner);
        }

        /// <summary>
        /// Обработать входящую команду.
        /// </summary>
        /// <param name="command">Команда, которую необходимо обработать.</param>
        /// <returns>Результат выполнения.</returns>
        protected override CommandResult HandleCommand(Command command)
        {
            if (command is GetSelfDeviceCommand getSelfDeviceCommand)
            {
                return this.HandleGetSelfDeviceCommand();
            }

            // Commands other than GetSelfDeviceCommand throw UnhandledCommandException.
            throw new UnhandledCommandException(command);
        }

        /// <summary>
        /// Обработать команду <see cref="GetSelfDeviceCommand"/>.
        /// </summary>
        /// <returns>Результат выполнения команд</returns>
        private CommandResult HandleGetSelfDeviceCommand()
        {
            // The first device option whose Mode is InterfaceMaster is taken; later matches are
            // ignored.
            var selfRs485Device = this._mainPresenter.GetDeviceOptions<IRs485DeviceInfo>().FirstOrDefault(item => item.Mode == Owen.ExternalInterfaces.Rs485Mode.InterfaceMaster);

            if (selfRs485Device == null)
            {
                // Absence of that device is returned as an ErrorResult carrying an
                // InvalidOperationException, not thrown.
                return new ErrorResult(new InvalidOperationException(Resources.SelfDeviceHasNotBeenCreatedYet));
            }

            // Address goes through Convert.ToInt32, so a value it cannot convert, or one outside
            // the int range, throws here instead of becoming an ErrorResult.
            return new GetSelfDeviceResult(selfRs485Device.Name, Convert.ToInt32(selfRs485Device.Address), selfRs485Device.GetDeviceVariables().Select(VariableTranslator.To), selfRs485Device.IsElderByteForward,
                selfRs485Device.IsElderRegForward);
        }
    }
}
