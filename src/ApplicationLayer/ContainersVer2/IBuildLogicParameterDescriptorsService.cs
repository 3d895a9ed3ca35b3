using System.Collections.Generic;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Сервис для построения дескрипторов из узлов, описывающих переменные.
/// </summary>
public interface IBuildLogicParameterDescriptorsService
{
    /// <summary>
    /// Выполнить построение дескрипторов из узлов, которые описывают сетевые входные переменные(должны присутствовать в списке ссылок).
    /// </summary>
    /// <param name="networkInputVariableNode">Узел, описывающий сетевую входную переменную.</param>
    /// <param name="referenceFromContainers">Ссылка на переменную.</param>
    /// <param name="parameterDescriptionRepo">Репозиторий с создаваемыми дескрипторами.</param>
    void BuildByNetworkInputVariableNode(NodeThatDescribeVariable networkInputVariableNode,
        IEnumerable<VariableReferenceFromContainer> referenceFromContainers,
        IParameterDescriptorRepository parameterDescriptionRepo);
    /// <summary>
    /// Adds descriptors for a network output variable node. Unlike the input variant, it takes no
    /// reference list.
    /// </summary>
    void BuildByNetworkOutputVariableNode(NodeThatDescribeVariable networkInputVariableNode, IParameterDescriptorRepository parameterDescriptionRepo);
    /// <summary>
    /// For input nodes, the descriptors also depend on the references from containers.
    /// </summary>
    void BuildByInputVariableNode(NodeThatDescribeVariable inputVariableNode,
        IEnumerable<VariableReferenceFromContainer> referenceFromContainers, IParameterDescriptorRepository parameterDescriptionRepo);
    /// <summary>
    /// Builds output descriptors from the node alone, without references.
    /// </summary>
    void BuildByOutputVariable(NodeThatDescribeVariable nodeThatDescribeVariable, IParameterDescriptorRepository parameterDescriptionRepo);
    /// <summary>
    /// minValue and maxValue are untyped objects, so their type must fit the variable's type.
    /// inputNumber selects the physical input.
    /// </summary>
    void BuildByInputVariable(BaseVariable variable, int inputNumber, string nodeValue, IParameterDescriptorRepository parameterDescriptionRepo,
        object minValue, object maxValue);

    /// <summary>
    /// Counterpart of the input overload; outputNumber selects the physical output, and the bounds
    /// are untyped objects.
    /// </summary>
    void BuildByOutputVariable(BaseVariable variable, int outputNumber, string nodeValue,
        IParameterDescriptorRepository parameterDescriptionRepo, object minValue, object maxValue);
}
