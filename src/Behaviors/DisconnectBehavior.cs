/*
 * Decides what happens to an element's port line types after a connection is removed. The variable
 * variant recomputes them from its bound variable descriptor. The default variant resets them only
 * when every floating port reports IsAvailable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Behaviors
{
    public abstract class BaseDisconnectBehavior : ICloneable
    {
        internal abstract void OnDisconnected(PortConnection port);

        /// <summary>
        /// Returns the same instance, so clones share one behavior object and its element
        /// reference.
        /// </summary>
        public object Clone()
        {
            return this;
        }
    }

    internal sealed class VariableDisconnectBehavior : BaseDisconnectBehavior
    {
        private readonly Element _variableElement;
        private readonly string _variableDescriptorPropertyName;

        public VariableDisconnectBehavior(Element variableElement, string variableDescriptorPropertyName)
        {
            _variableElement = variableElement;
            _variableDescriptorPropertyName = variableDescriptorPropertyName;
        }

        internal override void OnDisconnected(PortConnection port)
        {
            // Reads the descriptor property by name through reflection; if no property has that
            // name, the ports keep their types. EmptyVariableInfo.Instance maps to
            // (VariableType)(-1) and any other value maps to its TypeVariable. Every
            // PortConnection of the element gets that type, whichever port was disconnected.
            var variable = _variableElement.Property;
            var propertyInfo = variable.GetType().GetProperty(_variableDescriptorPropertyName);
            if (propertyInfo != null)
            {
                var value = propertyInfo.GetValue(variable, null);
                var ports = _variableElement.Ports.Nodes.OfType<PortConnection>().ToList();
                var type = ReferenceEquals(value, EmptyVariableInfo.Instance)
                    ? (VariableType) (-1)
                    : ((BaseVariableInfo) value).TypeVariable;
                foreach (var portFinded in ports)
                {
                    portFinded.TypeLine = type;
                }
            }
        }
    }

    internal sealed class DefaultDisconnectBehavior : BaseDisconnectBehavior
    {
        private readonly Element _element;

        public DefaultDisconnectBehavior(Element element)
        {
            _element = element;
        }

        internal override void OnDisconnected(PortConnection port)
        {
            // Non-floating ports are left alone. For a floating one, all floating ports of the
            // element are reset to (VariableType)(-1) only if every one of them is IsAvailable; a
            // single floating port that is not available leaves the whole group unchanged.
            if (_element == null || port == null || !port.IsPortFloating)
            {
                return;
            }

            var portCollection = new List<PortConnection>(_element.Ports.Nodes.OfType<PortConnection>()
                .Where(item => item.IsPortFloating));
            if (portCollection.All(item => item.IsAvailable()))
            {
                foreach (var connectPort in portCollection)
                {
                    connectPort.TypeLine = (VariableType) (-1);
                }
            }
        }
    }
}
