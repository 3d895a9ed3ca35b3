/*
 * Copies one variable into another by program index at build time. The source must exist, or a
 * CompilerException is thrown. For the source and then for the destination, a constant element
 * carrying the variable's id is built, and the simulator handler for FB.Maximum or FB.Multiply
 * runs.
 */
using System;
using System.Linq;
using Owen.Compiling;
using Owen.Compiling.Export;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Элемент для копирования значения с одной переменной, в другую(создается, если она отсутствует), с помощью индексов
    /// </summary>
    public sealed class ElementThatCopyToVariableByIndex : Element
    {
        private readonly int _source;
        private readonly int _destination;

        /// <summary>
        /// Both indices stay 0 with this constructor.
        /// </summary>
        public ElementThatCopyToVariableByIndex()
        {

        }

        public ElementThatCopyToVariableByIndex(int sourIndex, int destIndex)
        {
            _source = sourIndex;
            _destination = destIndex;
        }

        protected override void BuildToProgram(ProgramCode program, ICompiler compiler, Owen.Compiling.ISynchronizationContext context)
        {
            var source = program.GetVariable(_source) ?? throw new CompilerException(Resources.VariableNotFound, ClassError.Error);

            ConstantElement<int>.Create(FB.Maximum, source.Id).Build(program, compiler, context);
            Simulator.Methods.Blocks[FB.Maximum](program, source);

            // A missing destination is created as a local with the source template's value type,
            // so both sides share a type.
            var destination = program.GetVariable(_destination) ?? program.CreateVariable(_destination, source.Template.ValueType, StorageType.local);

            ConstantElement<int>.Create(FB.Multiply, destination.Id).Build(program, compiler, context);
            Simulator.Methods.Blocks[FB.Multiply](program, destination);
        }

        public override string ToString()
        {
            return $"COPY from {_source} to {_destination}";
        }

        protected override int GetOutputCount()
        {
            return 0;
        }
    }
}
