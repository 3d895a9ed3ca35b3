/*
 * Spreads an element's variable type to its wiring: it colours the element's connectors and stamps
 * the type on its ports and on the ports connected to them.
 */
using Owen.ProgrammableRelay;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace ProgramRelayFBD.Helper.Correctors {

  /// <summary>
  /// Корректирует порты линии переменной.
  /// </summary>
  [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Для совместимости интерфейсов.")]
  sealed class VariableLinePortCorrector {
    internal static VariableLinePortCorrector Instance {
      get { return _instance; }
    }

    private VariableLinePortCorrector() {
    }

    internal void Correct(Element element) {
      if (element.Drawing == null) {
        return;
      }

      var varContainer = element as IVariableDescriptorContainer;
      // Only the first variable descriptor of a container is used.
      var variableDescriptor = varContainer != null
                                  ? varContainer.GetVariableDescriptors().FirstOrDefault()
                                  : null;

      if (variableDescriptor == null) {
        return;
      }

      var type = variableDescriptor.TypeVariable;

      // A missing drawing, a missing descriptor or an Unknown type all leave the element
      // untouched.
      if (type == VariableType.Unknown) {
        return;
      }

      var portConnections = element.Ports.Nodes.OfType<PortConnection>().ToList();

      element.GetConnectors(true).Select(item => item.Style).OfType<Connector.NMyStyle>().SetStrokeColorFromVariableType(type);
      // Sets TypeLine on both ends: the element's own port connections and every port reached
      // through them. The list was materialised first, so this set is fixed before any assignment.
      foreach (var portConnection in portConnections.Concat(portConnections.SelectMany(item => item.GetConnectedPort()))) {
        portConnection.TypeLine = type;
      }
    }

    private static readonly VariableLinePortCorrector _instance = new VariableLinePortCorrector();
  }

}
