/*
 * Single shared service that binds variable descriptors to the elements that write them.
 * CanChangeVariableDescriptor is the check before a rebinding and asks the user when the variable
 * already has a writer. LinkVariableDescriptorWithElement moves the writer role to a new element
 * and detaches the previous writer. RemoveElementFromVariableDescriptor removes a binding together
 * with its read links.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Dom;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Behaviors
{
    internal sealed class ElementStoreService
    {
        private ElementStoreService() { }
        
        public static ElementStoreService Instance => _instance;

        private static readonly ElementStoreService _instance = new ElementStoreService();


        internal bool CanChangeVariableDescriptor(Element element, BaseVariableInfo newVariable)
        {
            if (newVariable == null) throw new ArgumentNullException(nameof(newVariable));
            if (element == null) throw new ArgumentNullException(nameof(element));
            // An incompatible type is reported by InvalidOperationException, not by a false
            // result. The Yes/No prompt appears whenever any writer exists, including when it is
            // this same element.
            if (!element.ArePortsCompatible(newVariable.TypeVariable))
                throw new InvalidOperationException(Properties.Resources.String198);
            if (newVariable.WritingElement != null)
            {
                return MessageBoxEx.Show(Properties.Resources.String587, Brand.Current.AppTitle, MessageBoxButtons.YesNo, OwenSystemImages.Exclamation, element.Drawing?.GetMainView()) ==
                       DialogResult.Yes;
            }

            return true;
        }

        internal void RemoveElementFromVariableDescriptor(Element element, BaseVariableInfo variableInfo)
        {
            // After the writer role is removed, each reading element is deselected and unlinked
            // from this element.
            variableInfo.RemoveWritingVariable(element);
            foreach (var variable in variableInfo.GetReadVariables())
            {
                variable.Deselect(false);
                Element.Unlink(element, variable);
            }
        }

        internal VariableType LinkVariableDescriptorWithElement(BaseVariableInfo variableInfo, Element writeVariable,
            string propertyName)
        {
            if (writeVariable == null)
            {
                throw new ArgumentNullException(nameof(writeVariable));
            }

            var portCollection = writeVariable.Ports;
            var oldVariableElement = variableInfo.WritingElement;
            writeVariable.Title = variableInfo.NameVariable;

            // The type is read before any rebinding. The port at the far end of the element's
            // first connector wins; if there is none, the descriptor's own type is used. This
            // value is returned unchanged in both branches below.
            var otherElementPort = FindOtherElementPort(writeVariable.GetConnectors().FirstOrDefault(), portCollection);
            var lastVariableType = otherElementPort == null ? variableInfo.TypeVariable : otherElementPort.TypeLine;
          
            // A different previous writer loses its read links and has its ports made floating.
            // Its descriptor property is then set to EmptyVariableInfo.Instance by reflection, all
            // before the new writer is registered.
            if (oldVariableElement != null && oldVariableElement != writeVariable)
            {
                oldVariableElement.UnlinkFromElements(variableInfo.GetReadVariables());
                oldVariableElement.MakePortsAsFloating();
                var oldVariable = oldVariableElement.Property;
                var propertyInfo = oldVariable.GetType().GetProperty(propertyName);

                if (propertyInfo != null)
                {
                    propertyInfo.SetValue(oldVariable, EmptyVariableInfo.Instance, null);
                }
            }

            variableInfo.SetWritingElement(writeVariable, propertyName);
            if (variableInfo.IsEmpty)
            {
                writeVariable.MakePortsAsFloating();
                return lastVariableType;
            }

            writeVariable.MakePortsAsNonFloating();
            return lastVariableType;
        }

        private static PortConnection FindOtherElementPort(NShape connector,INNodeContainer portCollection)
        {
            if (connector == null)
            {
                return null;
            }

            if (portCollection == null)
            {
                throw new ArgumentNullException(nameof(portCollection));
            }

            // Picks the first plug whose inward port is not one of this element's ports. First
            // throws InvalidOperationException if both ends belong to this element.
            return (PortConnection) ((NConnectionPoint) connector.Plugs.Nodes.Cast<NPlug>().First(item =>
                portCollection.IndexOfChild(((NConnectionPoint) item).InwardPort) < 0)).InwardPort;
        }
    }
}
