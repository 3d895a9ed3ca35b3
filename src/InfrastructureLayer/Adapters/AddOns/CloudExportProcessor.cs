/*
 * Serves one add-on request: the variables of the RS-485 device configured as interface master.
 * HandleCommand routes GetNetworkVariablesCommand to a handler that asks the shared FormPresenter
 * for device options. The handler either returns that device's variables translated to message
 * data or returns an ErrorResult when no such device exists.
 */
using CommandProcessor;
using ProgramRelayFbd.Messages.Commands;
using ProgramRelayFbd.Messages.CommandResults;
using ProgramRelayFbd.Messages.Events.ProjectBuilding;
using ProgramRelayFbd.Messages.Events;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ST;
using System;
using System.Linq;
using ProgramRelayFBD.Properties;
using System.ComponentModel.Composition;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFbd.Messages;
using ProgramRelayFbd.Messages.Commands.Master;
using Owen.ExternalInterfaces;
using System.Windows.Forms;
using AQteck.MessageBox;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.AddOns
{
    /// <summary>
    /// Exported to MEF under the contract name CloudExport as an ICommandProcessor, so importers
    /// can select it by that name.
    /// </summary>
    [Export("CloudExport", typeof(ICommandProcessor))]
    public class CloudExportProcessor : BaseCommandProcessor
    {
        private readonly FormPresenter _mainPresenter;

        public CloudExportProcessor(FormPresenter mainPresenter) : base(null)
        {
            this._mainPresenter = mainPresenter;
        }

        protected override CommandResult HandleCommand(Command command)
        {

            if (command is GetNetworkVariablesCommand getNetworkVariablesCommand)
            {
                return this.HandleGetNetworkVariablesCommand();
            }

            // Any other command type throws UnhandledCommandException.
            throw new UnhandledCommandException(command);
        }

        /// <summary>
        /// Обработать команду <see cref="GetNetworkVariablesCommand"/>.
        /// </summary>
        private CommandResult HandleGetNetworkVariablesCommand()
        {
            // Only the first device option in InterfaceMaster mode is used; any further matches
            // are ignored.
            var selfRs485Device = this._mainPresenter.GetDeviceOptions<IRs485DeviceInfo>().FirstOrDefault(item => item.Mode == Rs485Mode.InterfaceMaster);

            if (selfRs485Device == null)
            {
                // A missing device comes back as an ErrorResult instead of an exception.
                return new ErrorResult(new InvalidOperationException(Resources.SelfDeviceHasNotBeenCreatedYet));
            }

            return new GetNetworkVariablesResult(selfRs485Device.GetDeviceVariables().Select(VariableTranslator.To));
        }
    }
}
