/*
 * Builds a logic container's parameter descriptors and then fills its node catalog, property and
 * descriptor sections from them. BuildFromContainerDescription first creates descriptors for the
 * inputs and outputs the compiler reports. It then generates the strings section and dispatches
 * each group of additional variables, by runtime type name, to one of four builders. Finally it
 * copies the generated nodes into the container sections. parameterNodesRepo collects every
 * descriptor along the way, and the catalog generator reads it only at the end. The string index
 * repository is handed to the strings generator before the network builders read indexes from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.DeviceContainersVer2;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	/// <summary>
	/// Служит для генерации входных и выходных параметров
	/// </summary>
	public sealed class BuildInputOutputNodesService
	{
		#region Private fields

		/// <summary>
		/// Shared by the strings section generation and the network variable builders, which look
		/// up string indexes per linked variable.
		/// </summary>
		private readonly IStringIndexRepository _stringIndexRepository;

		#endregion

		#region Construct and destruct

		public BuildInputOutputNodesService(IStringIndexRepository stringIndexRepository)
		{
			_stringIndexRepository = stringIndexRepository;
		}

		#endregion

		#region Internal interface

		/// <summary>
		/// Every builder writes into parameterNodesRepo, so catalog generation and the section
		/// fill-in must stay after all of them.
		/// </summary>
		internal void BuildFromContainerDescription(
			ContainerDescriptor logicContainerDescriptor,
			IVariableInfoRepository compilingVariableRepo,
			IBuildLogicParameterDescriptorsService buildParameterDescriptorsService,
			ProgramCode program,
			ContainersVer2Compiler compiler,
			IParameterDescriptorRepository parameterNodesRepo,
			IMappingParameterRepository mappingParameterRepo,
			IGenerateNodeCatalogsService generateNodeCatalogs)
		{
			// Inputs and outputs are numbered independently, each starting at 1.
			BuildInputs(program, compiler, parameterNodesRepo, buildParameterDescriptorsService);
			BuildOutputs(program, compiler, parameterNodesRepo, buildParameterDescriptorsService);

			// Сгруппируем переменные для удобства
			var variablesForGeneration = compilingVariableRepo.GetAdditionalVariables().GroupBy(item => item.GetType().Name).ToList();

			// Генерация строк
			var generateStringsSectionService = new GenerateStringsSectionService();
			generateStringsSectionService.Generate(logicContainerDescriptor, mappingParameterRepo, _stringIndexRepository);

			// для каждой группы
			foreach (var variableGroup in variablesForGeneration)
			{
				// в зависимости от типа вызвались нужный метод
				switch (variableGroup.Key)
				{
					// Matching is on Type.Name, so groups whose type name equals none of these
					// four cases are passed over without any output.
					case nameof(AdditionalNetworkInputVariable):
						BuildAdditionalNetworkInputVariables(variableGroup.Cast<AdditionalNetworkInputVariable>(), buildParameterDescriptorsService, program, parameterNodesRepo, mappingParameterRepo, compilingVariableRepo);
						break;

					case nameof(AdditionalNetworkOutputVariable):
						BuildAdditionalNetworkOutputVariables(variableGroup.Cast<AdditionalNetworkOutputVariable>(), buildParameterDescriptorsService, program, parameterNodesRepo, mappingParameterRepo);
						break;

					case nameof(AdditionalInputVariable):
						BuildAdditionalInputVariables(variableGroup.Cast<AdditionalInputVariable>(), buildParameterDescriptorsService, program, parameterNodesRepo, compilingVariableRepo);
						break;

					case nameof(AdditionalOutputVariable):
						BuildAdditionalOutputVariables(variableGroup.Cast<AdditionalOutputVariable>(), buildParameterDescriptorsService, program, parameterNodesRepo);
						break;
				}
			}

			// Генерация секции NODE_KAT
			var nodeListCatalogs = logicContainerDescriptor.GetNodeCatalogs().Single();
			// Materialised once because the list is filtered three times below, once per target
			// section.
			var propertyNodes = generateNodeCatalogs.Generate(parameterNodesRepo, program).ToList();
			// Single throws unless the descriptor holds exactly one node catalog; only NODE_KAT
			// and NODE items are placed in it.
			nodeListCatalogs.Children.AddRange(propertyNodes.Where(item => item.Tag == "NODE_KAT" || item.Tag == "NODE"));

			// Throws when no properties section exists; SingleOrDefault itself throws when there
			// is more than one.
			var propertyEditorDescription = logicContainerDescriptor.GetPropertiesSections().SingleOrDefault() ?? throw new InvalidOperationException();
			// Generated PROPERTY nodes come first, followed by the repository's property nodes
			// with repeats removed.
			propertyEditorDescription.Children.AddRange(
				propertyNodes.Where(item => item.Tag == "PROPERTY")
				.Concat(GetWithoutRepeatedProperties(parameterNodesRepo.LoadAll().Select(item => item.PropertyNode))));

			var parameterDescriptorsSection = logicContainerDescriptor.GetDescriptorsSections().SingleOrDefault() ?? throw new InvalidOperationException();
			// Unlike the properties, repository descriptor nodes are appended without removing
			// repeats, one per stored entry, after the generated DESCRIPTOR nodes.
			parameterDescriptorsSection.Children.AddRange(propertyNodes.Where(item => item.Tag == "DESCRIPTOR").Concat(parameterNodesRepo.LoadAll().Select(item => item.DescriptorNode)));
		}

		#endregion

		#region Private implementation

		/// <summary>
		/// Keeps the first property node for each distinct OpeningAttributes value, in first-seen
		/// order.
		/// </summary>
		private static IEnumerable<DescriptionItem> GetWithoutRepeatedProperties(IEnumerable<DescriptionItem> propertyNodes)
		{
			return propertyNodes.GroupBy(item => item.OpeningAttributes)
				.Select(item => item.First());
		}

		private void BuildAdditionalNetworkInputVariables(IEnumerable<AdditionalNetworkInputVariable> additionalVariables,
			IBuildLogicParameterDescriptorsService buildParameterDescriptorsService,
			ProgramCode program,
			IParameterDescriptorRepository parameterNodesRepo,
			IMappingParameterRepository mappingParameterRepository,
			IVariableInfoRepository compilingVariableRepo)
		{
			foreach (var item in additionalVariables)
			{
				// Throws if the linked variable is not in the compiling repository.
				var variable = compilingVariableRepo.GetByUniqueId(item.LinkedVariableUId) ?? throw new InvalidOperationException();
				var mappingParameter = mappingParameterRepository.LoadByVariableUniqueId(item.LinkedVariableUId);
				NodeThatDescribeVariable nodeThatDescribeVariable;
				// Without a mapping parameter the node is built with no string index; with one,
				// the index for the linked variable is loaded and passed along.
				if (mappingParameter == null!)
				{
					nodeThatDescribeVariable = NodeThatDescribeVariable.FromAdditionalNetworkInputVariable(item, program);
				}
				else
				{
					var index = _stringIndexRepository.LoadByVariableInfoUniqueId(item.LinkedVariableUId);
					nodeThatDescribeVariable = NodeThatDescribeVariable.FromAdditionalNetworkInputVariable(item, mappingParameter, program, index);
				}

				// Only references coming from containers are handed to the descriptor builder.
				var variableReferences = variable.GetReferences().OfType<VariableReferenceFromContainer>();
				buildParameterDescriptorsService.BuildByNetworkInputVariableNode(nodeThatDescribeVariable, variableReferences, parameterNodesRepo);
			}
		}

		private void BuildAdditionalNetworkOutputVariables(IEnumerable<AdditionalNetworkOutputVariable> additionalVariables, IBuildLogicParameterDescriptorsService buildParameterDescriptorsService, ProgramCode program, IParameterDescriptorRepository parameterNodesRepo, IMappingParameterRepository mappingParameterRepository)
		{
			foreach (var item in additionalVariables)
			{
				var mappingParameter = mappingParameterRepository.LoadByVariableUniqueId(item.LinkedVariableUId);

				// Unlike the network inputs, the index is always loaded here and passed together
				// with the mapping parameter, even when no mapping parameter was found.
				var index = _stringIndexRepository.LoadByVariableInfoUniqueId(item.LinkedVariableUId);
				var nodeThatDescribeVariable = NodeThatDescribeVariable.FromAdditionalNetworkOutputVariable(item, program, mappingParameter, index);
				buildParameterDescriptorsService.BuildByNetworkOutputVariableNode(nodeThatDescribeVariable, parameterNodesRepo);
			}
		}

		private static void BuildAdditionalInputVariables(IEnumerable<AdditionalInputVariable> additionalVariables, IBuildLogicParameterDescriptorsService buildParameterDescriptorsService, ProgramCode program, IParameterDescriptorRepository parameterNodesRepo, IVariableInfoRepository variableInfoRepository)
		{
			foreach (var item in additionalVariables)
			{
				// Throws if the linked variable cannot be found.
				var variable = variableInfoRepository.GetByUniqueId(item.LinkedVariableUId) ?? throw new InvalidOperationException();
				var nodeThatDescribeVariable = NodeThatDescribeVariable.FromAdditionalInputVariable(item, program);
				var variableReferences = variable.GetReferences().OfType<VariableReferenceFromContainer>();
				buildParameterDescriptorsService.BuildByInputVariableNode(nodeThatDescribeVariable, variableReferences, parameterNodesRepo);
			}
		}

		private static void BuildAdditionalOutputVariables(IEnumerable<AdditionalOutputVariable> additionalVariables, IBuildLogicParameterDescriptorsService buildParameterDescriptorsService, ProgramCode program, IParameterDescriptorRepository parameterNodesRepo)
		{
			foreach (var item in additionalVariables)
			{
				// Output variables need no references or repository lookups; only the node built
				// from the variable and program is used.
				var nodeThatDescribeVariable = NodeThatDescribeVariable.FromAdditionalOutputVariable(item, program);

				buildParameterDescriptorsService.BuildByOutputVariable(nodeThatDescribeVariable, parameterNodesRepo);
			}
		}

		private static void BuildInputs(ProgramCode program,
			ContainersVer2Compiler compiler,
			IParameterDescriptorRepository parameterNodesRepository,
			IBuildLogicParameterDescriptorsService buildParameterNodesService)
		{
			var parameterIndex = 1;
			var generateLogicParameterNameService = new GenerateLogicParameterNameService();
			// Grouping entries by themselves merges equal entries, so entry.Count() is the number
			// of pins sharing that parameter. The index grows once per distinct entry. For
			// example, an entry reported three times yields one parameter with maximum 7.
			foreach (var entry in compiler.GetInputVariableWithContainerParameterEntries(program).GroupBy(item => item))
			{
				var inputVariableEntry = entry.Key;
				// The name is derived from the entry's parameter location.
				var parameterName = generateLogicParameterNameService.GetInputParameterName(inputVariableEntry.ParameterLocation);

				buildParameterNodesService.BuildByInputVariable(inputVariableEntry.Variable, parameterIndex, parameterName, parameterNodesRepository, GetMinValue(), GetMaxValueByPinCount(entry.Count()));

				parameterIndex++;
			}
		}

		private static void BuildOutputs(ProgramCode program,
			ContainersVer2Compiler compiler,
			IParameterDescriptorRepository parameterNodesRepository,
			IBuildLogicParameterDescriptorsService buildParameterNodesService)
		{
			var parameterIndex = 1;
			var generateLogicParameterNameService = new GenerateLogicParameterNameService();
			// Same grouping as BuildInputs: one output parameter per distinct entry, with the
			// group size as its pin count.
			foreach (var entry in compiler.GetOutputVariableWithContainerParameterEntries(program).GroupBy(item => item))
			{
				var inputVariableEntry = entry.Key;
				var parameterName = generateLogicParameterNameService.GetOutputParameterName(inputVariableEntry.ParameterLocation);

				buildParameterNodesService.BuildByOutputVariable(inputVariableEntry.Variable, parameterIndex, parameterName, parameterNodesRepository, GetMinValue(), GetMaxValueByPinCount(entry.Count()));
				parameterIndex++;
			}
		}

		/// <summary>
		/// Returns a mask with pinCount low bits set, that is 2^pinCount − 1. For pinCount 3: 1,
		/// then 3, then 7. Once pinCount reaches 32 the value stays 0xFFFFFFFF, because every shift
		/// drops the top bit and the OR refills bit 0. A negative count skips the loop and returns
		/// 1.
		/// </summary>
		private static uint GetMaxValueByPinCount(int pinCount)
		{
			if (pinCount == 0)
			{
				return 0;
			}

			uint max = 1;
			for (var i = 1; i < pinCount; i++)
			{
				max <<= 1;
				max |= 1;
			}

			return max;
		}

		/// <summary>
		/// The lower bound of every input and output parameter is 0.
		/// </summary>
		private static uint GetMinValue()
		{
			return 0;
		}

		#endregion
	}
}
