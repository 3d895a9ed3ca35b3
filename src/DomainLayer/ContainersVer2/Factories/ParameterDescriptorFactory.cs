/*
 * Builds ParameterDescriptor objects from three nodes: a given property node, a new DESCRIPTOR
 * node, and a node made from the variable's value and address. Each descriptor takes the next id
 * from the shared UniqueIdManager, so the order of Create calls fixes which id each parameter
 * gets. The two NodeThatDescribeVariable paths differ. The network path always wraps the name in
 * quotes and also sets the string index, custom attributes and mapping type; the plain path skips
 * those.
 */
using Owen.ProgrammableRelay;
using Owen.DeviceContainersVer2;
using Owen.DeviceContainersVer2.Entities;
using Owen.DeviceContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Factories;

internal sealed class ParameterDescriptorFactory
{
    /// <summary>
    /// Shared id source; every Create call draws exactly one id from it.
    /// </summary>
    private readonly UniqueIdManager _uniqueVariableIdManager;

    public ParameterDescriptorFactory(UniqueIdManager uniqueVariableIdManager)
    {
        _uniqueVariableIdManager = uniqueVariableIdManager;
    }

    public ParameterDescriptor Create(int variableAddress, string nodeValue, DescriptionItem propertyNode, string? descriptorName = null)
    {
        // The descriptor's opening attribute is the node value with a DES_ prefix, so a node value
        // of X gives DES_X.
        DescriptionItem descriptorNode = CreateDescriptorNode(
            nodeAttribute: "DES_" + nodeValue,
            uniqueId: _uniqueVariableIdManager.GetNextId().ToString(),
            name: descriptorName);

        return new ParameterDescriptor(
            node: NodeFactory.Create(nodeValue, Convert.ToUInt16(variableAddress),
                propertyNode.OpeningAttributes, descriptorNode.OpeningAttributes),
            propertyNode: propertyNode,
            descriptorNode: descriptorNode);
    }

    public ParameterDescriptor CreateByNodeThatDescribeNetworkVariable(NodeThatDescribeVariable nodeThatDescribeVariable, DescriptionItem propertyNode)
    {
        ParameterDescriptor parameterDescriptor = Create(
            variableAddress: nodeThatDescribeVariable.VariableAddress,
            nodeValue: nodeThatDescribeVariable.NodeValue,
            propertyNode: propertyNode,
            descriptorName: "\""+nodeThatDescribeVariable.VariableName+"\"");

        // A negative register leaves the descriptor's register unset; zero and above are written.
        if (nodeThatDescribeVariable.ModbusRegister >= 0)
        {
            parameterDescriptor.SetModbusRegister(nodeThatDescribeVariable.ModbusRegister);
        }

        if (nodeThatDescribeVariable.DefaultValue != null)
        {
            parameterDescriptor.SetDefaultValue(nodeThatDescribeVariable.DefaultValue.ToString());
        }

        // Only the network path writes the string index; the plain path below ignores it.
        if (nodeThatDescribeVariable.StringIndex != null)
        {
            parameterDescriptor.SetStringIndex(nodeThatDescribeVariable.StringIndex.Value.ToString());
        }
        
        parameterDescriptor.SetMinMaxValues(nodeThatDescribeVariable.MinValue, nodeThatDescribeVariable.MaxValue);
        // Visibility and flags become custom attributes. For example, a node that is invisible and
        // read-only but not archivable yields Invisible and ReadOnlyByNetwork, which are then
        // passed to CustomAttributes.Join.
        parameterDescriptor.SetCustomAttribute(CustomAttributes.Join(GetCustomAttributes(nodeThatDescribeVariable)));
        parameterDescriptor.SetMappingType(nodeThatDescribeVariable.MappingType);

        return parameterDescriptor;
    }

    public ParameterDescriptor CreateByNodeThatDescribeVariable(NodeThatDescribeVariable nodeThatDescribeVariable, DescriptionItem propertyNode)
    {
        ParameterDescriptor parameterDescriptor = Create(
            variableAddress: nodeThatDescribeVariable.VariableAddress,
            nodeValue: nodeThatDescribeVariable.NodeValue,
            propertyNode: propertyNode,
            descriptorName: nodeThatDescribeVariable.VariableName != null ? "\"" + nodeThatDescribeVariable.VariableName + "\"" : null);
        

        if (nodeThatDescribeVariable.ModbusRegister >= 0)
        {
            parameterDescriptor.SetModbusRegister(nodeThatDescribeVariable.ModbusRegister);
        }

        if (nodeThatDescribeVariable.DefaultValue != null)
        {
            parameterDescriptor.SetDefaultValue(nodeThatDescribeVariable.DefaultValue.ToString());
        }

        parameterDescriptor.SetMinMaxValues(nodeThatDescribeVariable.MinValue, nodeThatDescribeVariable.MaxValue);

        return parameterDescriptor;
    }

    private static DescriptionItem CreateDescriptorNode(string nodeAttribute, string uniqueId, string? name = null)
    {
        DescriptionItem descriptorNode = new DescriptionItem("DESCRIPTOR")
        {
            OpeningAttributes = nodeAttribute,
        };

        if (name != null)
        {
            // The name is stored under a key made of M followed by the current language value from
            // the shared language service, so the key depends on the language active at creation.
            descriptorNode.SetPropertyValue("M" + Owen.DeviceContainersVer2.Services.CurrentLanguageService.Instance.GetCurrentLanguageValue(), name);
        }

        // The unique id is stored under M0x0d whether or not a name was given.
        descriptorNode.SetPropertyValue("M0x0d", uniqueId);

        return descriptorNode;
    }

    internal static IEnumerable<CustomAttributes> GetCustomAttributes(NodeThatDescribeVariable node)
    {
        // Each flag is checked on its own, so zero to three attributes come out, always in the
        // order Invisible, ReadOnlyByNetwork, Archivable.
        if (!node.IsVisible)
        {
            yield return CustomAttributes.Invisible;
        }

        if (node.IsReadonly)
        {
            yield return CustomAttributes.ReadOnlyByNetwork;
        }

        if (node.IsArchivable)
        {
            yield return CustomAttributes.Archivable;
        }
    }
}
