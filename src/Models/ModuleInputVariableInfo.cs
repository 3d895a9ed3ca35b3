/*
 * Describes the n-th input of an extension module and finds the matching variable in the generated
 * program. It is built either directly with a module model or from a snapshot. In the snapshot
 * case it holds a placeholder module and raises a domain event carrying the module's unique id,
 * this object and the field handle of _modelInfo. The type found on each lookup is redefined to
 * the descriptor's type.
 */
using System.Linq;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.ExtensionModules;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;


namespace ProgramRelayFBD.Models
{
    /// <summary>
    /// Represents <see cref="Owen.ProgrammableRelay.BaseVariableInfo"/> of input variable connected to extension module.
    /// </summary>
    internal sealed class ModuleInputVariableInfo : BaseInputVariableInfo
    {
        /// <summary>
        /// Extension module.
        /// </summary>
        private readonly IDeviceModuleModelInfo _modelInfo;

        private readonly RedefineInputOutputVariableTypeService _redefineService;

        internal ModuleInputVariableInfo(VariableType variableType, IDeviceModuleModelInfo modelInfo, int inputVariableIndex)
            : base(inputVariableIndex)
        {
            // NotSet is rejected here, but the snapshot constructor does not check it.
            if (variableType == VariableType.NotSet)
            {
                throw new System.ArgumentException("variableType");
            }

            this._modelInfo = modelInfo;
            this._redefineService = new RedefineInputOutputVariableTypeService();
            this.SetVariableType(variableType);
        }

        public ModuleInputVariableInfo(ModuleVariableInfoSnapshot snapshot)
            : base(snapshot.VariableIndex)
        {
            this._redefineService = new RedefineInputOutputVariableTypeService();
            SetVariableType(snapshot.DataType);
            // Until the module is replaced, SlotNumber and UniqueId come from this placeholder.
            this._modelInfo = NotResolvedDeviceModuleModel.Instance;
            // The field name string must match _modelInfo exactly, so renaming the field breaks
            // this handle.
            DomainEvents.Raise(new ReferenceToExtensionModuleDiscoveredEvent(snapshot.ExtensionModuleUId, this, ExtensionMethods.GetFieldHandle(typeof(ModuleInputVariableInfo), "_modelInfo")));
        }

        public ModuleVariableInfoSnapshot CreateSnapshot()
        {
            // Stores the input number, the data type and the module's unique id, the same three
            // values the snapshot constructor reads back.
            return new ModuleVariableInfoSnapshot(this.InputNumber, GetVariableType(), this._modelInfo.UniqueId);
        }

        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            // From the module input variables at this module's slot address, ordered by Id, it
            // picks the one at position InputNumber. With Ids 7, 9 and 12 and InputNumber 1, the
            // result is Id 9.
            var variable = program.Generator.GetVariables()
                .OfType<DeviceModuleVariable>()
                .Where(item => item.InputOutputType == VariableInputOutputType.Input &&
                    item.ModuleInfo.Address == this._modelInfo.SlotNumber)
                .OrderBy(key => key.Id)
                .Skip(InputNumber)
                .FirstOrDefault();
            // Reached when the slot has no inputs or fewer than InputNumber plus one of them.
            if (variable == null)
            {
                throw new System.InvalidOperationException(Resources.VariableNotFound);
            }
            this._redefineService.Redefine(this.TypeVariable,variable);
            return variable;
        }

        public override GlobalVariableIndex GetGlobalVariableIndex()
        {
            // Slot 0 gives first component 1, leaving 0 for the base device's own inputs.
            return new GlobalVariableIndex((uint)this._modelInfo.SlotNumber + 1, InputNumber);
        }
    }
}
