/*
 * Holds an element's state as a set of read-only values: identity, title, position, descriptor,
 * output inversion, title font size, comment, display-name overrides, block type, drawing
 * primitives, ports, the add-to-macro flag and z-order. The constructor turns each incoming
 * sequence into an array once, so later changes to the caller's collections do not alter the
 * snapshot. FromPorts is a second entry point. It takes a diagram port collection, casts its nodes
 * to PortConnection and then calls the constructor with its arguments in the constructor's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.SchemeModels.Elements
{
    public sealed class ElementSnapshot
    {
        #region Constructors

        public ElementSnapshot(Guid uniqueId, string title, NPointF location, string descriptor, bool isInvertOutput, float fontSize, string comment,
            IEnumerable<ListPropertiesControl.Item> nameOverrides, FB fbType,
            IEnumerable<NPrimitiveModel> primitives, IEnumerable<PortConnection> ports, bool isAddToMacroProperty, int zOrder)
        {
            UniqueId = uniqueId;
            Title = title;
            Descriptor = descriptor;
            IsInvertOutput = isInvertOutput;
            Location = location;
            FontSize = fontSize;
            Comment = comment;
            FbType = fbType;
            IsAddToMacroProperty = isAddToMacroProperty;
            ZOrder = zOrder;
            // An explicit null check guards nameOverrides and names that parameter in the
            // exception. A null primitives or ports sequence also throws ArgumentNullException,
            // but it comes from ToArray and carries that method's parameter name.
            DisplayNameOverrides = (nameOverrides ?? throw new ArgumentNullException(nameof(nameOverrides))).ToArray();
            Primitives = primitives.ToArray();
            Ports = ports.ToArray();
        }

        #endregion

        #region Methods

        public static ElementSnapshot FromPorts(NPortCollection ports, Guid uniqueId, string title, NPointF location, string descriptor, bool isInvertOutput, float sizeFontTitle, string comment,
            IEnumerable<ListPropertiesControl.Item> displayNameOverrides, FB fbType,
            IEnumerable<NPrimitiveModel> primitives, bool addToMacro, int zOrder)
        {
            // Cast is lazy, but the constructor's ToArray enumerates it straight away. So if any
            // port node is not a PortConnection, the InvalidCastException comes out of this call.
            return new ElementSnapshot(uniqueId, title, location, descriptor, isInvertOutput, sizeFontTitle, comment, displayNameOverrides, fbType, primitives, ports.Nodes.Cast<PortConnection>(),
                addToMacro, zOrder);
        }

        #endregion

        #region Properties

        public Guid UniqueId { get; }
        public string Title { get; }
        public string Descriptor { get; }

        public NPointF Location { get; }
        public bool IsInvertOutput { get; }
        public float FontSize { get; }
        public string Comment { get; }
        public ListPropertiesControl.Item[] DisplayNameOverrides { get; }

        public FB FbType { get; }

        public NPrimitiveModel[] Primitives { get; }

        public PortConnection[] Ports { get; }

        /// <summary>
        /// Необходимо для определения способа копирования.
        /// При добавлении элемента с включённым свойством "Добавлять в свойства макроса", необходимо считать connectionOptions.
        /// При добавлении элемента без этого свойства, необходимо игнорировать connectionOptions.
        /// Для элементов вывода (выходы, THRESH, HYSTER и другие) это настройки IsInvertOutput и IsClear.
        /// </summary>
        public bool IsAddToMacroProperty { get; }

        public int ZOrder { get; }

        #endregion
    }
}
