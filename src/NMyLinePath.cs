/*
 * Line path that, after deserialization, makes sure its style is an NMyStyle and recolours its
 * stroke to the colour of its port's line type. GetPort finds that port on the owning shape by
 * anchor id.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using static ProgramRelayFBD.Connector;

namespace ProgramRelayFBD
{
    /// <inheritdoc cref="NLinePath"/>
    [Serializable]
    public sealed class NMyLinePath : NLinePath
    {
        public NMyLinePath(float startX, float startY, float endX, float endY) : base(startX, startY, endX, endY)
        {
        }

        public NMyLinePath()
        {
        }

        /// <summary>
        /// Обратный вызов deserializer
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext sc)
        {
            if (Style is not NMyStyle style)
            {
                // A style of another type is replaced, carrying over its stroke style, or null if
                // there was no style.
                Style = style = new NMyStyle() { StrokeStyle = Style?.StrokeStyle };
            }
            PortConnection port = GetPort();
            if (port == null)
                return;

            Color color = NativeMethods.GetColorFromVariableType(port.TypeLine);
            // ARGB values are compared, so an unchanged colour leaves the existing stroke objects
            // in place.
            if (color.ToArgb() == style.DefaultStrokeStyle.Color.ToArgb())
                return;
            NStrokeStyle strokeStyle = new(color);
            style.DefaultStrokeStyle = strokeStyle;
            style.StrokeStyle = strokeStyle;
        }

        /// <summary>
        /// Получить порт.
        /// </summary>
        internal PortConnection GetPort()
        {
            // The port sits in the Ports of the shape two levels up; without that shape there is
            // no port.
            if (ParentNode?.ParentNode is not NShape shape)
                return null;

            Guid uniqueId = UniqueId;
            // Picks the first port anchored to this path's UniqueId, or null if none matches.
            return shape.Ports.Nodes.OfType<PortConnection>().FirstOrDefault(item => Equals(item.AnchorUniqueId, uniqueId));
        }
    }
}
