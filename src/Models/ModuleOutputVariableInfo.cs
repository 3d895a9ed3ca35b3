/*
 * Describes the n-th output of an extension module and looks up the matching output variable in
 * the generated program. A snapshot-built instance starts with a placeholder module and raises a
 * domain event with the module's unique id, this object and the field handle of _modelInfo. Each
 * lookup redefines the found variable's type to the descriptor's type.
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
    /// Represents <see cref="Owen.ProgrammableRelay.BaseVariableInfo"/> of output variable connected to extension module.
    /// </summary>
    internal sealed class ModuleOutputVariableInfo : BaseOutputVariableInfo
    {
        /// <summary>
        /// Extension module.
        /// </summary>
        private readonly IDeviceModuleModelInfo _modelInfo;

        private readonly RedefineInputOutputVariableTypeService _redefineService;

        internal ModuleOutputVariableInfo(VariableType variableType, IDeviceModuleModelInfo modelInfo, int outputVariableIndex)
            : base(outputVariableIndex)
        {
            // NotSet is refused for direct construction, while snapshot construction accepts
            // whatever DataType it finds.
            if (variableType == VariableType.NotSet)
            {
                throw new System.ArgumentException("variableType");
            }

            this.SetVariableType(variableType);
            this._modelInfo = modelInfo;
            this._redefineService = new RedefineInputOutputVariableTypeService();
        }

        public ModuleOutputVariableInfo(ModuleVariableInfoSnapshot snapshot): base(snapshot.VariableIndex)
        {
            this._redefineService = new RedefineInputOutputVariableTypeService();
            SetVariableType(snapshot.DataType);
            // The placeholder supplies SlotNumber and UniqueId until the real module takes its
            // place.
            this._modelInfo = NotResolvedDeviceModuleModel.Instance;
            // The field handle is looked up by the literal name, which must keep matching
            // _modelInfo.
            DomainEvents.Raise(new ReferenceToExtensionModuleDiscoveredEvent(snapshot.ExtensionModuleUId, this, ExtensionMethods.GetFieldHandle(typeof(ModuleOutputVariableInfo), "_modelInfo")));
        }

        public ModuleVariableInfoSnapshot CreateSnapshot()
        {
            // Writes OutputNumber, the type and the module's unique id, which the snapshot
            // constructor reads back.
            return new ModuleVariableInfoSnapshot(OutputNumber, GetVariableType(), this._modelInfo.UniqueId);
        }

        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            // Only output variables at this module's slot address count, ordered by Id. With Ids
            // 4, 5 and 8 and OutputNumber 2, the variable with Id 8 is chosen.
            var variable = program.Generator.GetVariables()
                .OfType<DeviceModuleVariable>().Where(item => item.InputOutputType == VariableInputOutputType.Output &&
                    item.ModuleInfo.Address == this._modelInfo.SlotNumber)
                .OrderBy(key => key.Id)
                .Skip(OutputNumber)
                .FirstOrDefault();
            // Thrown when the module has fewer outputs than OutputNumber plus one.
            if (variable == null)
            {
                throw new System.InvalidOperationException(Resources.VariableNotFound);
            }
            this._redefineService.Redefine(this.TypeVariable, variable);
            return variable;
        }

        public override GlobalVariableIndex GetGlobalVariableIndex()
        {
            // The first component is the slot number plus one, as for module inputs, so slot 1
            // gives 2.
            return new GlobalVariableIndex((uint)this._modelInfo.SlotNumber + 1, OutputNumber);
        }
    }
}
