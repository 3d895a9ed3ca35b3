/*
 * Recolours a connector to match the variable type carried by the ports its plugs attach to.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace ProgramRelayFBD.Helper.Correctors {

  sealed class ConnectorErrorCorrector {
    internal static ConnectorErrorCorrector Instance {
      get { return _instance; }
    }

    private ConnectorErrorCorrector() {
    }

    /// <summary>
    /// Корректирует соединительную линию.
    /// </summary>
    /// <param name="element">Экземпляр.</param>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1313:ParameterNamesMustBeginWithLowerCaseLetter", Justification = "Для совместимости интерфейсов.")]
    internal void Correct(Connector element) {
      if (element.Plugs == null) {
        return;
      }

      // Reuses the connector's NMyStyle when it has one, so its other style settings are kept.
      var style = element.Style as Connector.NMyStyle ?? new Connector.NMyStyle();
      // Takes each plug's inward port that is a PortConnection and uses the first TypeLine that is
      // not Unknown. When there is none, FirstOrDefault passes the enum's default value to
      // GetColorFromVariableType.
      var strokeColor = new NStrokeStyle(NativeMethods.GetColorFromVariableType(element.Plugs.Nodes.Cast<NPlug>().Select(item => item.InwardPort).OfType<PortConnection>().Select(item => item.TypeLine).FirstOrDefault(item => item != VariableType.Unknown)));

      // Both the current stroke and the default stroke get the colour. The style is then assigned
      // back to the element.
      style.StrokeStyle = strokeColor;
      style.DefaultStrokeStyle = strokeColor;
      element.Style = style;
    }

    private static readonly ConnectorErrorCorrector _instance = new ConnectorErrorCorrector();
  }

}
