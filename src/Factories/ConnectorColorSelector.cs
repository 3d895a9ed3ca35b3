/*
 * Picks a connector's stroke color. While previewing it is black; otherwise it is the color mapped
 * from one port's variable type.
 */
using System.Drawing;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Factories
{
    internal sealed class ConnectorColorSelector
    {
        internal Color GetStrokeColor(PortConnection fromPort, PortConnection toPort, bool preview)
        {
            if (preview)
            {
                return Color.Black;
            }
            VariableType typeCable;
            // The source port's type wins. The target's type is used only when the source is null
            // or Undefined, so an Undefined source with a typed target gives the target's color.
            if (fromPort != null && fromPort.TypeLine != VariableType.Undefined)
            {
                typeCable = fromPort.TypeLine;
            }
            else if (toPort != null && toPort.TypeLine != VariableType.Undefined)
            {
                typeCable = toPort.TypeLine;
            }
            else
            {
                typeCable = VariableType.Undefined;
            }

            return NativeMethods.GetColorFromVariableType(typeCable);
        }
    }
}
