/*
 * Base for variable-table controllers that share one variable manager. Removing a variable first
 * deletes it from the document, which is refused while numeric lists still reference it. For a
 * network variable, its device-side model is then detached from every descriptor that refers to it
 * and from its device.
 */
using System;
using System.Collections.Generic;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    public abstract class BaseVariablesController
    {
        protected readonly IVariableManager _documentVariables;

        protected BaseVariablesController(IVariableManager documentVariables)
        {
            _documentVariables = documentVariables;
        }

        /// <summary>
        /// A variable the manager doesn't know counts as unused. Otherwise it is used when its
        /// descriptor reports at least one reference.
        /// </summary>
        protected bool IsUsed(Guid variableId)
        {
            var descriptor = _documentVariables.GetVariableDescriptor(variableId);
            if (descriptor == null)
                return false;

            var references = new List<BaseReferenceToVariableDescriptor>(descriptor.GetReferences());
            return references.Count > 0;
        }

        /// <summary>
        /// Document removal runs first and throws when numeric lists refer to the variable, so
        /// device settings are only touched after it succeeds. A network variable whose
        /// VariableModel is null raises InvalidOperationException.
        /// </summary>
        public void RemoveVariable(IVariableDescriptor variableInfo)
        {
            RemoveVariableFromDocument(variableInfo);

            if (variableInfo is INetworkVariableInfo networkInfo)
            {
                var variableModel = networkInfo.VariableModel ?? throw new InvalidOperationException();
                RemoveVariableFromDeviceSettings(variableModel);

            }
        }

        /// <summary>
        /// Only a BaseVariableInfo can be removed; any other descriptor returns false and nothing
        /// changes. A non-empty reference text blocks removal, and the exception message appends
        /// that text after a &lt;br/&gt; break.
        /// </summary>
        protected bool RemoveVariableFromDocument(IVariableDescriptor variableDescriptor)
        {
            if (!(variableDescriptor is BaseVariableInfo baseVariableInfo))
                return false;

            var numerList = baseVariableInfo.GetNumericListReferences();
            if (!string.IsNullOrEmpty(numerList))
            {
                throw new InvalidOperationException(string.Format(Resources.String577, baseVariableInfo.NameVariable) + "<br/>" + numerList);
            }
            _documentVariables.Remove(baseVariableInfo);
            return true;
        }

        /// <summary>
        /// Returns false when the model belongs to no device. Otherwise every descriptor drops its
        /// references to the model before the device forgets it.
        /// </summary>
        protected bool RemoveVariableFromDeviceSettings(IRs485VariableInfo variableModel)
        {
            var deviceModel = variableModel.DeviceModelInfo;
            if (deviceModel == null)
                return false;

            foreach (var variableDescriptor in variableModel.GetVariableDescriptors())
                variableDescriptor.RemoveAllVariableReferences(variableModel);

            deviceModel.RemoveVariableModel(variableModel);
            return true;
        }

        /// <summary>
        /// EmptyVariableInfo.Instance can never change type, whatever type is asked for.
        /// </summary>
        internal bool CanChangeTypeVariable(BaseVariableInfo variableInfo, VariableType newType)
        {
            return variableInfo != EmptyVariableInfo.Instance && variableInfo.CanChangeVariableType(newType);
        }
    }
}
