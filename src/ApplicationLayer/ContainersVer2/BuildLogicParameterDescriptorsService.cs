/*
 * Builds parameter descriptors for logic variables and adds them to a caller-supplied repository.
 * Each Build method turns the variable type (and a mapping type) into a type name and size with
 * ParameterType.FromVariableType. It then reuses a matching non-unique property node from the
 * repository, or creates a new one named "PR_" plus the node value. The shared factory turns that
 * property into a descriptor. Network variables keep the node's own mapping type, while the other
 * methods use Absolute mapping and mark their descriptors Invisible. Methods that take container
 * references accept zero or one reference and throw on more.
 */
namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	using System.Collections.Generic;
	using System.Linq;
	using Owen.DeviceContainersVer2.ValueObjects;
	using DomainLayer.ContainersVer2;
	using DomainLayer.ContainersVer2.Factories;
	using DomainLayer.ContainersVer2.References;
	using DomainLayer.ContainersVer2.ValueObjects;
	using Owen.DeviceContainersVer2;
	using Owen.ProgrammableRelay;
	using Resources = ProgramRelayFBD.Properties.Resources;
	using Exceptions = DomainLayer.ContainersVer2.Exceptions;

	/// <summary>
	/// Stateless apart from its three collaborators, so one instance can serve many nodes and
	/// repositories; all per-call state lives in the repository argument.
	/// </summary>
	public sealed class BuildLogicParameterDescriptorsService : IBuildLogicParameterDescriptorsService
	{
		/// <summary>
		/// Produces an updated copy or version of a node from a container reference before the
		/// descriptor is built from it.
		/// </summary>
		private readonly IUpdateNodeThatDescribeVariableService _updateNodeThatDescribeVariable;
		private readonly FindParameterPropertyService _findPropertyService;
		/// <summary>
		/// Built once from the id manager passed to the constructor, so every descriptor this
		/// service creates draws on the same id manager.
		/// </summary>
		private readonly ParameterDescriptorFactory _parameterDescriptorFactory;

		/// <summary>
		/// Only the update service is null-checked here; a null one throws ArgumentNullException at
		/// construction rather than on the first build call with a reference.
		/// </summary>
		internal BuildLogicParameterDescriptorsService(UniqueIdManager uniqueVariableIdManager,
				IUpdateNodeThatDescribeVariableService updateNodeThatDescribeVariable)
		{
			_parameterDescriptorFactory = new ParameterDescriptorFactory(uniqueVariableIdManager);
			_findPropertyService = new(new FindPropertySectionService());
			_updateNodeThatDescribeVariable =
					updateNodeThatDescribeVariable ?? throw new System.ArgumentNullException(nameof(updateNodeThatDescribeVariable));
		}


		public void BuildByNetworkInputVariableNode(NodeThatDescribeVariable networkInputVariableNode,
				IEnumerable<VariableReferenceFromContainer> referenceFromContainers,
				IParameterDescriptorRepository parameterDescriptionRepo)
		{
			bool isInput = networkInputVariableNode.IsInput;
			// Materialized once so the count can drive the switch and the single item can be
			// indexed without enumerating the source again.
			List<VariableReferenceFromContainer> referenceFromContainerList = referenceFromContainers.ToList();
			// Deferred LINQ projection: the repository's current non-unique properties are read
			// only when FindBy enumerates them, so descriptors added earlier in the same run are
			// visible.
			IEnumerable<DescriptionItem> propertiesNonUnique = parameterDescriptionRepo.LoadWithNonUniqueProperties()
					.Select(item => item.PropertyNode);


			switch (referenceFromContainerList.Count)
			{
				// No container reference: the node is described as-is, reusing a matching shared
				// property when one exists.
				case 0:
					var fcVnDefaults = ParameterType.FromVariableType(networkInputVariableNode.VariableType,
							networkInputVariableNode.MappingType);
					// When no property matches direction, type name and size, a new one is named
					// from the node value, e.g. node value "X1" gives "PR_X1".
					DescriptionItem propertyNode = _findPropertyService.FindBy(isInput, fcVnDefaults.TypeName, fcVnDefaults.Size,
							propertiesNonUnique) ?? PropertyNodeFactory.Create($"PR_{networkInputVariableNode.NodeValue}",
							isInput, fcVnDefaults.TypeName, fcVnDefaults.Size);
					parameterDescriptionRepo.AddParameterDescriptor(_parameterDescriptorFactory
							.CreateByNodeThatDescribeNetworkVariable(networkInputVariableNode, propertyNode));
					break;

				case 1:
					VariableReferenceFromContainer reference = referenceFromContainerList[0];
					// Type and size come from the original node, not from the updated variable
					// returned by the next call.
					var tDefaults = ParameterType.FromVariableType(networkInputVariableNode.VariableType,
							networkInputVariableNode.MappingType);
					NodeThatDescribeVariable variable =
							_updateNodeThatDescribeVariable.UpdateByReferenceFromContainer(networkInputVariableNode, reference);

					switch (reference.ReferenceAction)
					{
						case ReferenceAction.SimpleUpdate:
							// Same reuse-or-create rule as the no-reference case, but the fallback
							// name uses the updated variable's node value.
							propertyNode = _findPropertyService.FindBy(isInput, tDefaults.TypeName, tDefaults.Size,
									propertiesNonUnique) ?? PropertyNodeFactory.Create($"PR_{variable.NodeValue}",
									isInput, tDefaults.TypeName, tDefaults.Size);
							ParameterDescriptor parameterDescriptor = _parameterDescriptorFactory
									.CreateByNodeThatDescribeNetworkVariable(variable, propertyNode);
							parameterDescriptionRepo.AddParameterDescriptor(parameterDescriptor);
							break;

						case ReferenceAction.ProtectedUpdate:
							// A protected update never reuses a shared property: it always creates
							// a fresh one whose name ends in "U", e.g. "PR_X1U". It is stored
							// through the unique-property path, so later lookups of non-unique
							// properties do not pick it up.
							propertyNode = PropertyNodeFactory.Create($"PR_{variable.NodeValue}U", isInput,
									tDefaults.TypeName, tDefaults.Size);
							parameterDescriptor = _parameterDescriptorFactory.CreateByNodeThatDescribeNetworkVariable(variable,
									propertyNode);
							// Flags the descriptor read-only from the network side; this is the
							// only path in this class that sets ReadOnlyByNetwork.
							parameterDescriptor.SetCustomAttribute(CustomAttributes.ReadOnlyByNetwork);
							parameterDescriptionRepo.AddParameterDescriptorWithUniqueProperty(parameterDescriptor);
							break;

						default:
							// Any reference action other than SimpleUpdate and ProtectedUpdate is
							// rejected.
							throw new System.NotSupportedException();
					}

					break;

				default:
					// Two or more references for one node cannot be resolved to a single
					// descriptor and throw.
					throw new Exceptions.ReferencesCountMoreOneException();
			}
		}


		/// <summary>
		/// Network outputs take no container references and always search and create properties
		/// with the direction fixed to output (false), whatever IsInput says.
		/// </summary>
		public void BuildByNetworkOutputVariableNode(NodeThatDescribeVariable networkOutputVariableNode,
				IParameterDescriptorRepository parameterDescriptionRepo)
		{
			IEnumerable<DescriptionItem> propertiesNonUnique = parameterDescriptionRepo.LoadWithNonUniqueProperties()
					.Select(item => item.PropertyNode);

			var fcVnDefaults = ParameterType.FromVariableType(networkOutputVariableNode.VariableType,
					networkOutputVariableNode.MappingType);
			DescriptionItem propertyNode = _findPropertyService.FindBy(false, fcVnDefaults.TypeName,
					fcVnDefaults.Size, propertiesNonUnique) ?? PropertyNodeFactory.Create(
					$"PR_{networkOutputVariableNode.NodeValue}", false, fcVnDefaults.TypeName, fcVnDefaults.Size);

			parameterDescriptionRepo.AddParameterDescriptor(_parameterDescriptorFactory
					.CreateByNodeThatDescribeNetworkVariable(networkOutputVariableNode, propertyNode));
		}


		public void BuildByInputVariableNode(NodeThatDescribeVariable inputVariableNode,
				IEnumerable<VariableReferenceFromContainer> referenceFromContainers,
				IParameterDescriptorRepository parameterDescriptionRepo)
		{
			bool isInput = inputVariableNode.IsInput;
			List<VariableReferenceFromContainer> referenceFromContainerList = referenceFromContainers.ToList();
			IEnumerable<DescriptionItem> propertiesNonUnique = parameterDescriptionRepo.LoadWithNonUniqueProperties()
					.Select(item => item.PropertyNode);

			switch (referenceFromContainerList.Count)
			{
				case 0:
				{
					// Unlike the network variant, the node's own mapping type is ignored and
					// Absolute is used.
					var fcVnDefaults = ParameterType.FromVariableType(inputVariableNode.VariableType,
							MappingTypeEnum.Absolute);
					DescriptionItem propertyNode =
							_findPropertyService.FindBy(isInput, fcVnDefaults.TypeName, fcVnDefaults.Size,
									propertiesNonUnique) ?? PropertyNodeFactory.Create($"PR_{inputVariableNode.NodeValue}",
									isInput, fcVnDefaults.TypeName, fcVnDefaults.Size);
					ParameterDescriptor parameterDescriptor = _parameterDescriptorFactory
							.CreateByNodeThatDescribeVariable(inputVariableNode, propertyNode);
					parameterDescriptor.SetCustomAttribute(CustomAttributes.Invisible);
					parameterDescriptionRepo.AddParameterDescriptor(parameterDescriptor);
					break;
				}
				case 1:
				{
					VariableReferenceFromContainer reference = referenceFromContainerList[0];
					var fcVnDefaults = ParameterType.FromVariableType(inputVariableNode.VariableType,
							MappingTypeEnum.Absolute);
					// The property is resolved before the reference update, so a newly created
					// property is named from the original node value, not the updated one.
					DescriptionItem propertyNode = _findPropertyService.FindBy(isInput, fcVnDefaults.TypeName,
							fcVnDefaults.Size, propertiesNonUnique) ?? PropertyNodeFactory.Create(
							$"PR_{inputVariableNode.NodeValue}", isInput, fcVnDefaults.TypeName, fcVnDefaults.Size);
					NodeThatDescribeVariable variable = _updateNodeThatDescribeVariable
							.UpdateByReferenceFromContainer(inputVariableNode, reference);
					ParameterDescriptor parameterDescriptor = _parameterDescriptorFactory
							.CreateByNodeThatDescribeVariable(variable, propertyNode);
					parameterDescriptor.SetCustomAttribute(CustomAttributes.Invisible);
					parameterDescriptionRepo.AddParameterDescriptor(parameterDescriptor);
					break;
				}
				default:
					throw new Exceptions.ReferencesCountMoreOneException();
			}
		}


		public void BuildByOutputVariable(NodeThatDescribeVariable nodeThatDescribeVariable,
				IParameterDescriptorRepository parameterDescriptionRepo)
		{
			// Direction comes from the node, so despite the method name an input-flagged node
			// would be matched against input properties.
			bool isInput = nodeThatDescribeVariable.IsInput;
			IEnumerable<DescriptionItem> propertiesNonUnique = parameterDescriptionRepo.LoadWithNonUniqueProperties()
					.Select(item => item.PropertyNode);

			var fcVnDefaults = ParameterType.FromVariableType(nodeThatDescribeVariable.VariableType,
					MappingTypeEnum.Absolute);
			DescriptionItem propertyNode = _findPropertyService.FindBy(isInput, fcVnDefaults.TypeName,
					fcVnDefaults.Size, propertiesNonUnique) ?? PropertyNodeFactory.Create(
					$"PR_{nodeThatDescribeVariable.NodeValue}", isInput, fcVnDefaults.TypeName, fcVnDefaults.Size);
			ParameterDescriptor parameterDescriptor = _parameterDescriptorFactory
					.CreateByNodeThatDescribeVariable(nodeThatDescribeVariable, propertyNode);
			parameterDescriptor.SetCustomAttribute(CustomAttributes.Invisible);
			parameterDescriptionRepo.AddParameterDescriptor(parameterDescriptor);
		}


		/// <summary>
		/// Builds from a BaseVariable rather than a node: the type comes from the variable's
		/// template value type, and the direction is fixed to input (true).
		/// </summary>
		public void BuildByInputVariable(BaseVariable variable, int inputNumber, string nodeValue,
				IParameterDescriptorRepository parameterDescriptionRepo, object minValue, object maxValue)
		{
			var vttDefaults = ParameterType.FromVariableType(variable.Template.ValueType, MappingTypeEnum.Absolute);
			// The repository's non-unique properties are loaded inline here, so the search sees
			// whatever the repository holds at this moment.
			DescriptionItem propertyNode = _findPropertyService.FindBy(true, vttDefaults.TypeName, vttDefaults.Size,
					parameterDescriptionRepo.LoadWithNonUniqueProperties().Select(item => item.PropertyNode)) ??
					PropertyNodeFactory.Create($"PR_{nodeValue}", true, vttDefaults.TypeName, vttDefaults.Size);
			// The last argument is the String63 resource text followed by the input number,
			// wrapped in literal double quotes; inputNumber 3 yields the quoted resource text
			// ending in 3.
			ParameterDescriptor parameterDescriptor = _parameterDescriptorFactory.Create(variable.Address, nodeValue,
					propertyNode, $"\"{Resources.String63}{inputNumber}\"");
			// Min and max are stored as given; any type checking against the property type is left
			// to the descriptor.
			parameterDescriptor.SetMinMaxValues(minValue, maxValue);
			parameterDescriptor.SetCustomAttribute(CustomAttributes.Invisible);
			parameterDescriptionRepo.AddParameterDescriptor(parameterDescriptor);
		}


		/// <summary>
		/// Mirror of the input overload with the direction fixed to output (false) and the String64
		/// resource text as the numbered label.
		/// </summary>
		public void BuildByOutputVariable(BaseVariable variable, int outputNumber, string nodeValue,
				IParameterDescriptorRepository parameterDescriptionRepo, object minValue, object maxValue)
		{
			var vttDefaults = ParameterType.FromVariableType(variable.Template.ValueType, MappingTypeEnum.Absolute);
			DescriptionItem propertyNode = _findPropertyService.FindBy(false, vttDefaults.TypeName, vttDefaults.Size,
					parameterDescriptionRepo.LoadWithNonUniqueProperties().Select(item => item.PropertyNode)) ??
					PropertyNodeFactory.Create($"PR_{nodeValue}", false, vttDefaults.TypeName, vttDefaults.Size);
			ParameterDescriptor parameterDescriptor = _parameterDescriptorFactory.Create(variable.Address, nodeValue,
					propertyNode, $"\"{Resources.String64}{outputNumber}\"");
			parameterDescriptor.SetMinMaxValues(minValue, maxValue);
			parameterDescriptor.SetCustomAttribute(CustomAttributes.Invisible);
			parameterDescriptionRepo.AddParameterDescriptor(parameterDescriptor);
		}
	}
}
