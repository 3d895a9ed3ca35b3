/*
 * Adapts a GeneratorSeries200 to the ISeries200BuilderFacade interface so a builder can query
 * variable offsets, reserve RAM, write constant data and read device modules without touching the
 * generator directly. Most members forward to the generator or to its ManagerConstantMemory.
 * Variable lookups instead go to the variable source, scoped to the program given at construction.
 * The public constructor rejects a null generator but accepts a null program or variable source.
 */
using Owen.General.Interfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Helper;
using Owen.ProgrammableRelay.Interfaces;
using Owen.ProgrammableRelay.MasterModbusStructures;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.ApplicationLayer.Series200
{
    public sealed class BuilderFacade : ISeries200BuilderFacade
    {
        readonly ProgramCode _program;
        readonly GeneratorSeries200 _generatorSeries200;
        readonly IVariableSource _managerVariables;

        internal BuilderFacade()
        {
        }

        public BuilderFacade(ProgramCode program, GeneratorSeries200 compositeGenerator, IVariableSource managerVariables)
        {
            _program = program;
            // The generator is the only required dependency because nearly every member forwards
            // to it; the program and variable source are used only by GetVariable.
            _generatorSeries200 = compositeGenerator ?? throw new ArgumentNullException(nameof(compositeGenerator));
            _managerVariables = managerVariables;
        }

        public int GetGlobalVariableOffset(IRealVariable variable)
        {
            // Offsets come from the generator's global variable dictionary, so they depend on how
            // the generator has laid out its variables.
            return _generatorSeries200.GlobalVariableDictionary.GetOffset(variable);
        }

        public IEnumerable<MasterModbusInfo> GetMasterModbusCollection()
        {
            // When the generator does not implement IMasterModbusCollection, the sequence ends
            // without yielding anything.
            if (!(_generatorSeries200 is IMasterModbusCollection masterModbusCollection))
                yield break;

            foreach (var item in masterModbusCollection.GetMasterModbusCollection())
            {
                item.Analyze(this);
            }
        }

        public void ReserveRamMemoryBlock(int size)
        {
            // Reservations made through this facade always target StorageType.Ram.
            _generatorSeries200.ReserveMemoryBlock(StorageType.Ram, size);
        }

        public void ReserveSystemRamMemoryBlock(int size)
        {
            // The Series 200 facade supports only the general RAM reservation; system and
            // visualization reservations throw NotSupportedException for every size.
            throw new NotSupportedException();
        }

        public void ReserveVisualizationRamMemoryBlock(int size)
        {
            throw new NotSupportedException();
        }

        public void Write(IList<byte> data)
        {
            // Write and GetLastId both go to the same constant memory manager, so the id reflects
            // state kept by that manager.
            _generatorSeries200.ManagerConstantMemory.Write(data);
        }

        public uint GetLastId()
        {
            return _generatorSeries200.ManagerConstantMemory.GetLastId();
        }

        public IEnumerable<ExtensionModuleInfo> GetDeviceModules()
        {
            return _generatorSeries200.GetDeviceModules();
        }
        public void SetVisualRoot(IVisualObject visualObject)
        {
            _generatorSeries200.SetVisualRoot(visualObject);
        }

        public IRealVariable GetVariable(Guid idVariable)
        {
            // The lookup is always scoped to the program passed at construction.
            return _managerVariables.GetVariable(idVariable, _program);
        }
    }
}
