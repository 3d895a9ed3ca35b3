/*
 * Keeps mapping parameters in step with network variables by handling three domain events. An
 * added variable stores its parameter under the variable id, and a removed one deletes its
 * parameter. A duplicate stores a copy of the original's parameter under the new id. Before a
 * store, the parameter name is validated against a code page, and a rejected name is replaced by
 * one built from the stored parameter names and the default variable name.
 */
using System;
using ProgramRelayFBD.ApplicationLayer.Services;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    /// <inheritdoc />
    public sealed class NetworkVariableEventsHandler :
        IDomainEventHandler<NetworkVariableAddedEvent>,
        IDomainEventHandler<NetworkVariableRemovedEvent>,
        IDomainEventHandler<NetworkVariableDuplicatedEvent>
    {
        private readonly IMappingParameterRepository _mappingParameterRepository;
        private readonly IValidateTextByCodePageService _validateTextByCodePage;

        internal NetworkVariableEventsHandler(
            IMappingParameterRepository containerParameterDataRepo,
            IValidateTextByCodePageService validateTextByCodePage)
        {
            _mappingParameterRepository = containerParameterDataRepo ?? throw new ArgumentNullException(nameof(containerParameterDataRepo));
            _validateTextByCodePage = validateTextByCodePage;
        }

        public void Handle(NetworkVariableAddedEvent @event)
        {
            // An event without a Parameter throws. An invalid name is replaced on the event's own
            // parameter object before it is stored.
            var parameter = @event.Parameter ?? throw new InvalidOperationException();
            if (!ValidateMappingParameterName(parameter.Name, out var newName))
                parameter.Name = newName;

            _mappingParameterRepository.Store(@event.VariableId, parameter);
        }

        public void Handle(NetworkVariableRemovedEvent @event)
        {
            _mappingParameterRepository.RemoveByVariableUniqueId(@event.VariableId);
        }

        public void Handle(NetworkVariableDuplicatedEvent @event)
        {
            // When the original has no stored parameter, nothing is stored for the duplicate.
            // Otherwise the duplicate gets MappingParameter.AsDuplicate of the original, carrying
            // the validated name.
            var parameter = _mappingParameterRepository.LoadByVariableUniqueId(@event.OriginalVariableUId);
            if (parameter == null) 
                return;
            var parameterName = _mappingParameterRepository.LoadByVariableUniqueId(@event.OriginalVariableUId).Name;
            if (!ValidateMappingParameterName(parameterName, out var newName))
                parameterName = newName;
            _mappingParameterRepository.Store(@event.DuplicatedVariableUId, MappingParameter.AsDuplicate(parameter, parameterName));
        }

        /// <summary>
        /// Returns true with a null newName when Validate passes. A FormatException returns false
        /// and a generated name. Any other exception propagates to the handler's caller.
        /// </summary>
        private bool ValidateMappingParameterName(string name, out string newName)
        {
            try
            {
                _validateTextByCodePage.Validate(name);
                newName = null;
                return true;
            }
            catch (FormatException)
            {
                // соответствующий параметр проектов 3.48 вылился на 4 версию. Чтобы избежать краша, имя параметра автоматически 
                // приводится к допустимому значению. Локализация этого сообщения не целесообразна.
                var indexedNameService = new GetIndexedNameService();
                newName = indexedNameService.Get(_mappingParameterRepository.LoadParameterNames(), Resources.VariableDefaultName);
                return false;
            }
        }
    }
}
