/*
 * Binds variable descriptors to the elements that read them. A single shared instance checks port
 * compatibility with a variable type, detaches an element from a descriptor and links an element
 * to one. Linking titles the element, registers it as a reader, fixes whether its ports float, and
 * returns the variable type taken from its connected line when there is one.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

using Nevron.Diagram;
using Owen.ProgrammableRelay;
using System;
using System.Linq;

internal sealed class ElementLoadService
{
    private ElementLoadService() { }

    public static ElementLoadService Instance { get; } = new();

    /// <summary>
    /// Returns nothing: incompatible ports throw InvalidOperationException with a resource message,
    /// so callers use this as a guard before switching descriptors.
    /// </summary>
    internal void CanChangeVariableDescriptor(Element element, BaseVariableInfo newVariable)
    {
        if (!element.ArePortsCompatible(newVariable.TypeVariable))
        {
            throw new System.InvalidOperationException(Properties.Resources.String198);
        }
    }

    internal void RemoveElementFromVariableDescriptor(Element element, BaseVariableInfo variableInfo)
    {
        // Drops the element from the descriptor's readers, then breaks its link to the writing
        // element, if any, and deselects that writer.
        variableInfo.RemoveReadingElement(element);
        Element writingElement = variableInfo.WritingElement;

        if (writingElement != null)
        {
            Element.Unlink(writingElement, element);
            writingElement.Deselect(false);
        }
    }

    internal VariableType LinkVariableDescriptorWithElement(BaseVariableInfo variableInfo, Element readingElement, string propertyName)
    {
        var selfPorts = readingElement.Ports;

        // A nameless descriptor throws before the title or the reader list is touched.
        if (variableInfo.NameVariable == null)
        {
            throw new InvalidOperationException();
        }

        readingElement.Title = variableInfo.NameVariable;

        variableInfo.AddReadingElement(readingElement, propertyName);

        //Если переменная становится не пустой, то порты перестают быть плавающими.
        if (variableInfo.IsEmpty)
        {
            readingElement.MakePortsAsFloating();
        }
        else
        {
            readingElement.MakePortsAsNonFloating();
        }

        var connectors = readingElement.GetConnectors(true).ToList();
        var variableTypeLine = variableInfo.TypeVariable;
        // With connectors present, the result comes from the plugs' inward ports that are not this
        // element's own ports, that is, the far ends. The first such port's TypeLine is used; for
        // example, one line to a Bool output yields Bool. Without connectors, the descriptor's own
        // type is returned.
        if (connectors.Count > 0)
        {
            //Вычисление типа переменой по линии связи. Формула предполагает одну линию
            variableTypeLine = connectors.SelectMany(item => item.Plugs.Nodes.Cast<NPlug>()).Select(item => item.InwardPort).OfType<PortConnection>().Where(item => selfPorts.IndexOfChild(item) < 0).ElementAt(0).TypeLine;
            // A connected line with no type is treated as an error.
            if (variableTypeLine == VariableType.None)
            {
                throw new InvalidOperationException();
            }
        }

        return variableTypeLine;
    }
}
