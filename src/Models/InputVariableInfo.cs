/*
 * Describes an input of the base device. The real variable is the program's input at this index,
 * with its type redefined to the descriptor's type on every lookup. Its global index has 0 as its
 * first component.
 */
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;


namespace ProgramRelayFBD.Models
{
    internal sealed class InputVariableInfo : BaseInputVariableInfo
    {
        private readonly RedefineInputOutputVariableTypeService _redefineService;

        internal InputVariableInfo(int indexInput) : base(indexInput)
        {
            this._redefineService = new RedefineInputOutputVariableTypeService();
        }

        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            // The generator's variable for the program's input at this index is reused, and its
            // type is redefined on each call.
            var variable = program.Generator.GetVariable(program.GetInput(this.InputNumber));
            this._redefineService.Redefine(this.TypeVariable, variable);
            return variable;
        }

        public override GlobalVariableIndex GetGlobalVariableIndex()
        {
            // First component 0, whereas extension-module inputs use slot number plus one: slot 2
            // gives 3.
            return new GlobalVariableIndex(0, InputNumber);
        }
    }
}
