/*
 * Connects the Master Modbus module to the main application. Message calls go to the main form
 * presenter, and event calls go to the injected event aggregator. Handle is the entry point for
 * commands. It picks a private handler by the runtime type of the command. Each handler translates
 * the message data with the translator classes, calls the slave device component, the update
 * service or the variable selection service, and turns the outcome back into a command result.
 * Specific domain exceptions become specific result types. Any other exception becomes an
 * ErrorResult, so command failures reach the caller as results rather than as thrown exceptions.
 */
using CommandProcessor;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using AQteck.MessageBox;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications;
using ProgramRelayFBD.Properties;
using System;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Messages = ProgramRelayFbd.Messages;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Master
{
    internal sealed class MasterModbusHost : IModuleHost, IShowingMessage, IDeviceDescriptor, ICommandProcessor, IEventAggregator
    {
        private readonly DeviceDescription _deviceDescription;
        private readonly FormPresenter _mainPresenter;
        private readonly ProgramRelayFBD.ApplicationLayer.ContainersVer2.ISelectVariableFromContainersService _selectVariableFromContainersService;
        private readonly IRemoteSlaveDevicesComponent _slaveDevicesComponent;
        private readonly IEventAggregator _eventAggregator;
        private readonly IUpdateRemoteVariableService _updateRemoteVariableService;
        
        public MasterModbusHost(DeviceDescription deviceDescription, FormPresenter mainPresenter,
            ProgramRelayFBD.ApplicationLayer.ContainersVer2.ISelectVariableFromContainersService selectVariableFromContainersService,
            ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master.IRemoteSlaveDevicesComponent slaveDevicesComponent,
            IEventAggregator eventAggregator,
            IUpdateRemoteVariableService updateRemoteVariableService)
        {
            // Only the device description is checked for null here. The other dependencies are
            // stored exactly as they are passed in.
            _deviceDescription = deviceDescription ?? throw new ArgumentNullException(nameof(deviceDescription));
            _mainPresenter = mainPresenter;
            _selectVariableFromContainersService = selectVariableFromContainersService;
            _slaveDevicesComponent = slaveDevicesComponent;
            _eventAggregator = eventAggregator;
            _updateRemoteVariableService = updateRemoteVariableService;
        }

        #region IShowingMessage

        /// <summary>
        /// The dialog is shown by the main presenter, so the module's messages appear in the same
        /// way as the host application's own messages.
        /// </summary>
        public DialogResult ShowMessage(string text, MessageBoxButtons buttons, Image image, IWin32Window owner = null, IHyperLinkProcessor hyperLinkProcessor = null)
        {
            return _mainPresenter.ShowMessage(text, buttons, image, owner, hyperLinkProcessor);
        }

        public void ShowNotification(string title, string message, Image image)
        {
            _mainPresenter.ShowNotification(title, message, image);
        }

        public void ShowErrorMessageWithDetails(Exception exception, IWin32Window owner = null)
        {
            _mainPresenter.ShowErrorMessageWithDetails(exception, owner);
        }

        #endregion

        public DeviceDescription GetDeviceDescription()
        {
        #pragma warning disable HAA0603
            throw new NotSupportedException();
        #pragma warning restore HAA0603
        }

        public NCommand[] GetContextCommands(TreeNodeEx ownerNode)
        {
        #pragma warning disable HAA0603
            throw new NotSupportedException();
        #pragma warning restore HAA0603
        }

        public uint GetFreeSlotNumber()
        {
        #pragma warning disable HAA0603
            throw new NotSupportedException();
        #pragma warning restore HAA0603
        }

        #region ICommandProcessor

        /// <summary>
        /// Pattern cases are tested in order and the first match wins. If a command type derives
        /// from another listed type, it must appear before that type or the base case will take it.
        /// </summary>
        public CommandResult Handle(Command command)
        {
            try
            {
                switch (command)
                {
                    // The discard pattern is used because this handler needs no data from the
                    // command.
                    case Messages.Commands.Master.GetSlaveDevicesCommand _:
                        {
                            return HandleGetSlaveDevicesCommand();
                        }
                    case Messages.Commands.Master.UpdateSlaveDeviceCommand updateSlaveDeviceCommand:
                        return HandleUpdateSlaveDeviceCommand(updateSlaveDeviceCommand);

                    case Messages.Commands.Master.GetSlaveDeviceVariablesCommand getSlaveDeviceVariablesCommand:
                        return HandleGetSlaveDeviceVariablesCommand(getSlaveDeviceVariablesCommand);

                    case Messages.Commands.GetVariableDescriptorCommand getVariableDescriptorCommand:
                        return HandleGetVariableDescriptorCommand(getVariableDescriptorCommand);

                    case Messages.Commands.SelectVariableCommand selectVariableCommand:
                        return HandleSelectVariableCommand(selectVariableCommand);

                    case Messages.Commands.Master.AddNewVariableToSlaveDeviceCommand addNewVariableToSlaveDeviceCommand:
                        return HandleAddNewVariableToSlaveDeviceCommand(addNewVariableToSlaveDeviceCommand);

                    case Messages.Commands.Master.RemoveVariableFromSlaveDeviceCommand removeVariableFromSlaveDeviceCommand:
                        return HandleRemoveVariableFromSlaveDeviceCommand(removeVariableFromSlaveDeviceCommand);

                    case Messages.Commands.Master.AddNewSlaveDeviceCommand addNewSlaveDeviceCommand:
                        return HandleAddNewSlaveDeviceCommand(addNewSlaveDeviceCommand);

                    case Messages.Commands.Master.RemoveSlaveDeviceCommand removeSlaveDeviceCommand:
                        return HandleRemoveSlaveDeviceCommand(removeSlaveDeviceCommand);

                    case Messages.Commands.DisplayWarningCommand displayWarningCommand:
                        return HandleDisplayWarningCommand(displayWarningCommand);

                    case Messages.Commands.GetProjectSettingsCommand getProjectSettingsCommand:
                        return HandleGetProjectSettingsCommand(getProjectSettingsCommand);

                    case Messages.Commands.Master.ChangeVariableTypeCommand changeVariableTypeCommand:
                        return HandleChangeVariableTypeCommand(changeVariableTypeCommand);

                    case Messages.Commands.Master.ChangeVariableRegisterCommand changeVariableRegisterCommand:
                        return HandleChangeVariableRegisterCommand(changeVariableRegisterCommand);

                    case Messages.Commands.Master.ChangeVariableRegisterCountCommand changeVariableRegisterCountCommand:
                        return HandleChangeVariableRegisterCountCommand(changeVariableRegisterCountCommand);

                    case Messages.Commands.Master.ChangeVariableBitCommand changeVariableBitCommand:
                        return HandleChangeVariableBitCommand(changeVariableBitCommand);

                    case Messages.Commands.Master.ChangeVariableFunctionCommand changeVariableFunctionCommand:
                        return HandleChangeVariableFunctionCommand(changeVariableFunctionCommand);

                    default:
                        // An unknown command type is thrown here, so it also ends up as an
                        // ErrorResult through the catch below.
                        throw new UnhandledCommandException(command);
                }
            }
            catch (Exception ex)
            {
                // This covers anything that the handlers do not map themselves, including null
                // dependencies, missing data and rethrown cancellations.
                return new ErrorResult(ex);
            }
        }

        private CommandResult HandleGetProjectSettingsCommand(Messages.Commands.GetProjectSettingsCommand command)
        {
            // The stored device description is converted to message form each time, so callers get
            // project settings that reflect the description object as it is now.
            return new Messages.CommandResults.GetProjectSettingsResult(DeviceDescriptionTranslator.ConvertTo(_deviceDescription));
        }

        private CommandResult HandleDisplayWarningCommand(Messages.Commands.DisplayWarningCommand command)
        {
            // An unhandled exception takes precedence and is shown with full details. Otherwise
            // command.Exception must be set, or this handler fails and returns an ErrorResult.
            if (command.UnhandledException != null)
            {
                ShowErrorMessageWithDetails(command.UnhandledException);
            }
            else
            {
                // GetBaseException returns the innermost exception, so the user sees the root
                // message rather than the text of a wrapper.
                ShowMessage(command.Exception.GetBaseException().Message, MessageBoxButtons.OK, OwenSystemImages.Exclamation);
            }

            return SuccessfulResult.Instance;
        }

        private CommandResult HandleRemoveSlaveDeviceCommand(Messages.Commands.Master.RemoveSlaveDeviceCommand command)
        {
            try
            {
                _slaveDevicesComponent.RemoveSlaveDevice(command.DeviceUniqueId);
            }
            catch (VariableHasReferencesException ex)
            {
                // Device removal reports a fixed resource string instead of the exception's own
                // message, unlike variable removal below.
                var errorMessage = ProgramRelayFBD.Properties.Resources.String579;
                return new Messages.CommandResults.Master.VariableHasReferencesResult(errorMessage);
            }

            return SuccessfulResult.Instance;
        }

        private CommandResult HandleAddNewSlaveDeviceCommand(Messages.Commands.Master.AddNewSlaveDeviceCommand command)
        {
            // Exceptions from the component are not caught here. For example, a device that cannot
            // be added produces an ErrorResult through Handle.
            _slaveDevicesComponent.AddNewSlaveDevice(RemoteSlaveDeviceTranslator.FromLogicContext(command.NewSlaveDevice));
            return SuccessfulResult.Instance;
        }

        private CommandResult HandleAddNewVariableToSlaveDeviceCommand(Messages.Commands.Master.AddNewVariableToSlaveDeviceCommand command)
        {
            try
            {
                _slaveDevicesComponent.AddNewVariable(VariableTranslator.FromLogicMessage(command.Variable), command.DeviceUniqueId);
            }
            catch (Exception ex) when (ex is AllRegistersAreBusyException || ex is MasterRequestCountException)
            {
                return new Messages.CommandResults.Master.VariableCanNotBeAddedResult(ex.Message);
            }

            return SuccessfulResult.Instance;
        }

        private CommandResult HandleRemoveVariableFromSlaveDeviceCommand(Messages.Commands.Master.RemoveVariableFromSlaveDeviceCommand command)
        {
            try
            {
                _slaveDevicesComponent.RemoveVariableByUniqueId(command.VariableUniqueId, command.DeviceUniqueId);
            }
            catch (ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions.VariableHasReferencesException ex)
            {
                return new Messages.CommandResults.Master.VariableHasReferencesResult(ex.Message);
            }

            return SuccessfulResult.Instance;
        }

        private CommandResult HandleSelectVariableCommand(Messages.Commands.SelectVariableCommand command)
        {
            // Only the first open scheme document is consulted. If there is none, the current
            // descriptor is null and the selection starts with no current variable.
            var firstDocuments = _mainPresenter.GetSchemeDocuments().FirstOrDefault();
            var currentVariableDescriptor = firstDocuments?.ManagerInfoVariables.GetVariableDescriptor(command.CurrentVariableId);

            // DefaultIfEmpty makes an empty type list yield the element type's default value
            // instead of making First throw.
            var variableType = VariableTranslator.From(command.VariableTypes.DefaultIfEmpty().First());

            // A candidate must pass all three parts of the AND. The third part is an OR: either
            // the variable has a reference of the Master Modbus type, or it does not match the
            // any-external-references check.
            var criteria = new AndSpecification<BaseVariableInfo>(
                new ToVariableTypeCastSpecification(variableType),
                NotRetainStandardVariableSpecification.Instance,
                new OrSpecification<BaseVariableInfo>(
                    new VariableWithReferenceOfTypeSpecification<VariableReferenceFromMasterModbus>(),
                    new NotSpecification<BaseVariableInfo>(new ProgramRelayFBD.DomainLayer.VariableDescriptors.Specifications.VariableWithAnyExternalReferences())
                )
            );

            // This is seeded with the current descriptor so that a cancelled selection can fall
            // back to it. If the service throws, the assignment below never happens.
            IVariableDescriptor variableDescriptor = currentVariableDescriptor;

            try
            {
                variableDescriptor = _selectVariableFromContainersService.SelectVariableFromSimpleContainer(variableType, currentVariableDescriptor, criteria);
            }
            catch (OperationCanceledException)
            {
                // When the user cancels while a variable is already chosen, the result returns
                // that variable unchanged. With no current variable, the cancellation is rethrown
                // and Handle returns it as an ErrorResult.
                if (variableDescriptor != null) 
                {
                    return new Messages.CommandResults.SelectVariableResult(VariableTranslator.To(variableDescriptor));
                }

                throw;
            }

            return new Messages.CommandResults.SelectVariableResult(VariableTranslator.To(variableDescriptor));
        }

        private CommandResult HandleGetSlaveDevicesCommand()
        {
            // The device models are translated to message data and turned into an array, so the
            // result does not depend on a deferred query over the component.
            return new Messages.CommandResults.GetSlaveDevicesResult(_slaveDevicesComponent.GetAllRemoteSlaveDeviceModels().Select(RemoteSlaveDeviceTranslator.ToMessageData).ToArray());;
        }

        private CommandResult HandleUpdateSlaveDeviceCommand(Messages.Commands.Master.UpdateSlaveDeviceCommand command)
        {
            _slaveDevicesComponent.UpdateSlaveDevice(RemoteSlaveDeviceTranslator.FromLogicContext(command.SlaveDevice));
            return SuccessfulResult.Instance;
        }

        private CommandResult HandleGetSlaveDeviceVariablesCommand(Messages.Commands.Master.GetSlaveDeviceVariablesCommand command)
        {
            // The variables are listed only for the device whose unique id the command carries.
            return new Messages.CommandResults.Master.GetSlaveDeviceVariablesResult(_slaveDevicesComponent.GetAllRemoteVariables(command.DeviceUniqueId).Select(VariableTranslator.ToLogicMessage).ToArray());
        }

        private CommandResult HandleGetVariableDescriptorCommand(Messages.Commands.GetVariableDescriptorCommand command)
        {
            var firstDocument = _mainPresenter.GetSchemeDocuments().FirstOrDefault();
            var variableDescriptor = firstDocument?.ManagerInfoVariables.GetVariableDescriptor(command.VariableUniqueId);

            // This is reached when there is no scheme document or the id is unknown. In both cases
            // Handle returns the exception as an ErrorResult.
            if (variableDescriptor == null)
            {
#pragma warning disable HAA0502
                throw new InvalidOperationException();
#pragma warning restore HAA0502
            }

            return new Messages.CommandResults.GetVariableDescriptorResult(VariableTranslator.To(variableDescriptor));
        }

        private CommandResult HandleChangeVariableTypeCommand(Messages.Commands.Master.ChangeVariableTypeCommand command)
        {
            try
            {
                // The changed type goes first, together with the variable's full register, count,
                // bit and function. Both the reference conflict and the address overlap are mapped
                // to their own results.
                _updateRemoteVariableService.UpdateType(VariableTranslator.From(command.Type),
                    command.Register,
                    command.RegisterCount,
                    command.Bit,
                    VariableTranslator.FromLogicMessage(command.Function),
                    command.VariableGuid,
                    command.DeviceGuid);
            }
            catch (VariableHasReferencesException vhre)
            {
                return new Messages.CommandResults.Master.VariableHasReferencesResult(vhre.Message);
            }
            catch (VariableAddressesIntersectedException ex)
            {
                // The result carries the GUIDs of the overlapping variables, so the caller can
                // point to the variables that conflict.
                return new Messages.CommandResults.Master.VariableAddressesIntersectedResult(ex.Message, ex.IntersectedVariableGuids);
            }
            // After a successful update, the type and function are read back from the component by
            // GUID. The result therefore reports what is stored, not what the command asked for.
            RemoteVariableData updatedData = _slaveDevicesComponent.GetVariable(command.VariableGuid);
            return new Messages.CommandResults.Master.ChangeVariableTypeResult(VariableTranslator.To(updatedData.VariableType), VariableTranslator.ToLogicMessage(updatedData.Function));
        }

        private CommandResult HandleChangeVariableRegisterCommand(Messages.Commands.Master.ChangeVariableRegisterCommand command)
        {
            try
            {
                // Each Update method gets the changed field right after the variable type,
                // followed by the other fields in its own order. Arguments must match each
                // method's parameter order, which differs between UpdateRegister,
                // UpdateRegisterCount, UpdateBit and UpdateFunction.
                _updateRemoteVariableService.UpdateRegister(VariableTranslator.From(command.ModbusRequest.VariableType),
                    command.ModbusRequest.Register,
                    command.ModbusRequest.RegisterCount,
                    command.ModbusRequest.Bit,
                    VariableTranslator.FromLogicMessage(command.ModbusRequest.Function),
                    command.VariableUniqueId,
                    command.DeviceUniqueId);
            }
            catch (VariableAddressesIntersectedException ex)
            {
                // Only the address overlap is mapped here. A reference conflict raised by this
                // update becomes an ErrorResult through Handle.
                return new Messages.CommandResults.Master.VariableAddressesIntersectedResult(ex.Message, ex.IntersectedVariableGuids);
            }
            return SuccessfulResult.Instance;
        }

        private CommandResult HandleChangeVariableRegisterCountCommand(Messages.Commands.Master.ChangeVariableRegisterCountCommand command)
        {
            try
            {
                // The new register count is passed before the register. This order is the reverse
                // of the one used in the register update above.
                _updateRemoteVariableService.UpdateRegisterCount(VariableTranslator.From(command.ModbusRequest.VariableType),
                    command.ModbusRequest.RegisterCount,
                    command.ModbusRequest.Register,
                    command.ModbusRequest.Bit,
                    VariableTranslator.FromLogicMessage(command.ModbusRequest.Function),
                    command.VariableUniqueId,
                    command.DeviceUniqueId);
            }
            catch (VariableAddressesIntersectedException ex)
            {
                return new Messages.CommandResults.Master.VariableAddressesIntersectedResult(ex.Message, ex.IntersectedVariableGuids);
            }
            return SuccessfulResult.Instance;
        }

        private CommandResult HandleChangeVariableBitCommand(Messages.Commands.Master.ChangeVariableBitCommand command)
        {
            try
            {
                // The new bit comes second here, ahead of the register and the register count.
                _updateRemoteVariableService.UpdateBit(VariableTranslator.From(command.ModbusRequest.VariableType),
                    command.ModbusRequest.Bit,
                    command.ModbusRequest.Register,
                    command.ModbusRequest.RegisterCount,
                    VariableTranslator.FromLogicMessage(command.ModbusRequest.Function),
                    command.VariableUniqueId,
                    command.DeviceUniqueId);
            }
            catch (VariableAddressesIntersectedException ex)
            {
                return new Messages.CommandResults.Master.VariableAddressesIntersectedResult(ex.Message, ex.IntersectedVariableGuids);
            }
            return SuccessfulResult.Instance;
        }

        private CommandResult HandleChangeVariableFunctionCommand(Messages.Commands.Master.ChangeVariableFunctionCommand command)
        {
            try
            {
                // The function is converted from message form and passed second, ahead of the
                // register, count and bit.
                _updateRemoteVariableService.UpdateFunction(VariableTranslator.From(command.ModbusRequest.VariableType),
                    VariableTranslator.FromLogicMessage(command.ModbusRequest.Function),
                    command.ModbusRequest.Register,
                    command.ModbusRequest.RegisterCount,
                    command.ModbusRequest.Bit,
                    command.VariableUniqueId,
                    command.DeviceUniqueId);
            }
            catch (VariableAddressesIntersectedException ex)
            {
                return new Messages.CommandResults.Master.VariableAddressesIntersectedResult(ex.Message, ex.IntersectedVariableGuids);
            }
            return SuccessfulResult.Instance;
        }
        #endregion

        #region IEventAggregator

        public void Publish(Event @event)
        {
            // Events published through the host go directly to the injected aggregator, so the
            // module and the application share one event stream.
            _eventAggregator.Publish(@event);
        }

        public IDisposable RegisterHandler(IEventHandler handler)
        {
            // The IDisposable returned by the inner aggregator is passed back to the caller
            // unchanged.
            return _eventAggregator.RegisterHandler(handler);
        }

        #endregion
    }
}
