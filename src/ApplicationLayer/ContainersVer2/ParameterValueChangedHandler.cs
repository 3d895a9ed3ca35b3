/*
 * Reacts to a parameter change of one container element. When the changed parameter is the mode
 * parameter of the element's input/output description, the new mode value is first mapped to a
 * variable type and applied to the element's port, and a refused change stops further handling.
 * Otherwise, or after a successful port change, the value goes to the container-change analysis
 * together with the container name, device id and save service. The event is then marked as having
 * changed the pin type.
 */
using Owen.DeviceContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Commands;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using System;
using AQteck.MessageBox;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.ContainersVer2.InputOutputDescriptions;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public class ParameterValueChangedHandler : IDomainEventHandler<ParameterValueChangedEvent>
    {
        private readonly Guid _deviceInstanceUId;
        private readonly IAnalyzeContainerChangesService _analyzeContainerChangesService;
        private readonly string _containerName;
        private readonly IWhenNoContainerChangesCommand _command;
        private readonly ISaveContainerStoreModelsService _saveContainerStoreModelsService;
        private readonly IShowingMessage _showingMessage;
        private readonly IDynamicElement _element;
        private readonly InputOutputDescription _inputOutputDescription;

        public ParameterValueChangedHandler(Guid deviceInstanceUId,
            IAnalyzeContainerChangesService analyzeContainerChangesService,
            string containerName,
            ISaveContainerStoreModelsService saveContainerStoreModelsService,
            IWhenNoContainerChangesCommand command,
            IShowingMessage showingMessage,
            IDynamicElement element,
            InputOutputDescription inputOutputDescription)
        {
            _deviceInstanceUId = deviceInstanceUId;
            _analyzeContainerChangesService = analyzeContainerChangesService;
            _containerName = containerName;
            _saveContainerStoreModelsService = saveContainerStoreModelsService;
            _command = command;
            _showingMessage = showingMessage;
            _element = element;
            _inputOutputDescription = inputOutputDescription;
        }

        public void Handle(ParameterValueChangedEvent ev)
        {
            // A failed port change returns here, so no analysis runs and IsPinTypeChanged keeps
            // its previous value.
            if (ev.ParameterId == _inputOutputDescription.ModeParamId
                && !ChangePinType(ev.NewValue.ToString()))
                return;

            _analyzeContainerChangesService.AnalyzeByContainerParameterValue(ev.NewValue.ToString(),
                ev.ParameterId,
                _containerName,
                "M0x06",
                _command,
                _deviceInstanceUId,
                _saveContainerStoreModelsService);

            // Set after every completed analysis, including changes of parameters other than the
            // mode parameter.
            ev.IsPinTypeChanged = true;
        }

        /// <summary>
        /// Returns false only when the element refuses the port type with
        /// InvalidOperationException, after showing that message. A mode value with no mapped type
        /// throws before the try block and reaches the caller.
        /// </summary>
        private bool ChangePinType(string newValue)
        {
            VariableType variableType = _inputOutputDescription.ParameterMap.GetTypeByModeValue(newValue)
                                        ?? throw new InvalidOperationException();
            try
            {
                _element.SetPortType(variableType);
            }
            catch (InvalidOperationException e)
            {
                _showingMessage.ShowMessage(e.Message, System.Windows.Forms.MessageBoxButtons.OK, OwenSystemImages.Exclamation,
                    null, null);

                return false;
            }

            return true;
        }
    }
}
