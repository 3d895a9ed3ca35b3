/*
 * Registers a network variable in the document's variable manager. Its VariableModel is then
 * handed to the first RS-485 device whose group name equals the variable's GroupName under
 * ordinal, case-sensitive comparison.
 */
using System;
using System.Linq;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public sealed class DocumentVariablesController : BaseVariablesController
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

        public DocumentVariablesController(IVariableManager documentVariables, 
            IProjectSettingsModelRepository projectSettingsModelRepo) : base(documentVariables)
        {
            _projectSettingsModelRepo = projectSettingsModelRepo ?? throw new ArgumentNullException(nameof(projectSettingsModelRepo));
        }

        internal bool AddVariableModelFromDescriptor(INetworkVariableInfo variableDescriptor)
        {
            // The cast throws InvalidCastException when the descriptor isn't a BaseVariableInfo.
            // When no device matches, ?. skips AddVariableModel, yet the method still returns
            // true.
            var variableup = (BaseVariableInfo) variableDescriptor;
            _documentVariables.Add(variableup);
            _projectSettingsModelRepo.GetRs485Devices()
                .FirstOrDefault(item => string.Equals(item.GetGroupName(), variableDescriptor.GroupName, StringComparison.Ordinal))?
                .AddVariableModel(variableDescriptor.VariableModel);
            return true;
        }
    }
}
