/*
 * Collects what a visualization build needs and hands it to the program builder. Variable links
 * are resolved against the program and stored in the links repository. At most one visual root can
 * be set, and memory reservations go straight to the program's generator. BuildVisualizationAsync
 * writes the root first and then has the program builder emit every link stored in the repository.
 * State lives in the program, the repository and the root field, so links and the root must be in
 * place before BuildVisualizationAsync runs.
 */
using Owen.General;
using Owen.General.Interfaces;
using Owen.ProgrammableRelay;
using Owen.Compiling;
using Owen.DeviceContainersVer2.ValueObjects;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.Properties;
using System;
using System.Threading.Tasks;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
    public class VisualizationBuilderFacade : IVisualizationBuilderFacade, IContainersVer2BuilderFacade, IBuilderFacade
    {
        private readonly ProgramCode _program;
        private readonly LogicContainerLinksRepository _externalLinkRepository;
        private readonly IAdditionalVariableRepository _additionalVariableRepository;
        /// <summary>
        /// Starts as the EmptyVisualObject.Instance sentinel; SetVisualRoot checks against that
        /// sentinel to allow exactly one assignment.
        /// </summary>
        private IVisualObject _visualRoot;
        public VisualizationBuilderFacade(ProgramCode program, LogicContainerLinksRepository logicContainerLinksRepository,
            IAdditionalVariableRepository additionalVariableRepository)
        {
            _program = program;
            _additionalVariableRepository = additionalVariableRepository;
            _externalLinkRepository = logicContainerLinksRepository;
            _visualRoot = EmptyVisualObject.Instance;
        }

        public void BuildLinkFromVariable(IVariableDescriptor variableDescriptor, string containerName, int nodeIndex)
        {
            // Both lookups use the same UniqueId, so the descriptor is classified by which
            // repository knows it.
            var loadedInputVariable = _additionalVariableRepository.LoadInputVariableByVariableInfo(variableDescriptor.UniqueId);
            var loadedOutputVariable = _additionalVariableRepository.LoadOutputVariableByVariableInfo(variableDescriptor.UniqueId);
            
            // Exactly one of the two lookups must succeed. A variable found as both input and
            // output gets a dedicated exception, and one found as neither gets a plain
            // InvalidOperationException.
            if (loadedInputVariable != null && loadedOutputVariable != null)
                throw new LogicContainerHasInputAndOutputForVisualizationException();

            if (loadedInputVariable == null && loadedOutputVariable == null)
                throw new InvalidOperationException();

            // From here on only one variable is non-null, so the output variable is reused through
            // the input-variable reference.
            if (loadedInputVariable is null)
                loadedInputVariable = loadedOutputVariable;

            // Anything the program resolves that is not a BaseVariable, null included, is reported
            // as a compiler error rather than stored as a link.
            var var = loadedInputVariable.GetVariable(_program) as BaseVariable;
            if (var == null) throw new CompilerException(Resources.VariableNotFound);
            _externalLinkRepository.AddLinkFromVariable(variableDescriptor.UniqueId, var, LinkPoint.AsContainerNodeWithIndex(containerName, nodeIndex));
        }

        public void SetVisualRoot(IVisualObject visualObject)
        {
            // Passing EmptyVisualObject.Instance itself keeps the field at the sentinel, so a
            // later call is still accepted.
            if (_visualRoot != EmptyVisualObject.Instance)
                throw new InvalidOperationException();

            _visualRoot = visualObject ?? throw new ArgumentNullException("visualObject");
        }

        /// <summary>
        /// These three methods differ only in the StorageType they pass to the generator; the size
        /// is forwarded without checks.
        /// </summary>
        public void ReserveRamMemoryBlock(int size)
        {
            _program.Generator.ReserveMemoryBlock(StorageType.RAM, size);
        }

        public void ReserveSystemRamMemoryBlock(int size)
        {
            _program.Generator.ReserveMemoryBlock(StorageType.SystemRam, size);
        }

        public void ReserveVisualizationRamMemoryBlock(int size)
        {
            _program.Generator.ReserveMemoryBlock(StorageType.VisualizationRamMemory, size);
        }

        public Task BuildVisualizationAsync(IProgramBuilder programBuilder, ContainerDescriptor logicContainerDescriptor)
        {
            // If no root was ever set, this calls BuildToMemory on the empty sentinel, starting at
            // offset 0. The task is already complete on return, because all work here is
            // synchronous.
            _visualRoot.BuildToMemory(EmptyDataWriter.Instance, 0);
            programBuilder.BuildAllLogicContainerLinks(_externalLinkRepository, logicContainerDescriptor);
            return Task.FromResult(true);
        }
    }
}
