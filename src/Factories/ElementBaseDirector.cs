/*
 * Base for directors that turn a domain Element into diagram primitives and keep the ports of that
 * build in a shared list. Subclasses implement ConcreteBuild; callers go through Build or
 * BuildFromSnapshot, both of which empty _ports first, and read the result with GetPorts
 * afterwards. GetMaxWidth and InitializePort are helpers for subclasses that size text and reuse
 * port ids.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ProgramRelayFBD.Factories {

  /// <summary>
  /// Предоставляет базовый класс для директоров создания элемента.
  /// </summary>
  [Serializable]
  public abstract class ElementBaseDirector : ICloneable {
    /// <summary>
    /// Per-instance state of the latest build; each build clears it, so ports from an earlier
    /// element never carry over.
    /// </summary>
    protected readonly List<NPort> _ports = new List<NPort>();

    #region Методы

    protected abstract IEnumerable<NPrimitiveModel> ConcreteBuild(Element element);

    protected static float GetMaxWidth(IEnumerable<string> strings) {
      Size proposedSize = new Size(Int32.MaxValue, Int32.MaxValue);
      int width = 0;
      using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero)) {
        using (Font font = new Font(ElementBlock.FontName, ElementBlock.FontSize)) {
          var converter = new NMeasurementUnitConverter(graphics.DpiX, graphics.DpiY);
          // Measures every string on one line with left and right padding in the block font
          // against the screen context, then takes the widest. The extra 0 makes an empty sequence
          // give 0. The pixel width is converted to millimetres with the screen DPI, so at 96 DPI
          // a 96-pixel string gives about 25.4 mm.
          width = strings.Select(s => TextRenderer.MeasureText(graphics, s, font, proposedSize, TextFormatFlags.LeftAndRightPadding | TextFormatFlags.SingleLine)).Select(size => size.Width).Concat(new[] {width}).Max();

          return converter.ConvertX(NGraphicsUnit.Pixel, NMetricUnit.Millimeter, width);
        }
      }
    }

    /// <summary>
    /// Resets the port list before the subclass builds, so ConcreteBuild can add to _ports from an
    /// empty state.
    /// </summary>
    internal IEnumerable<NPrimitiveModel> Build(Element element) {
      _ports.Clear();
      return ConcreteBuild(element);
    }

    /// <summary>
    /// Строит примитивы элемента из снимка.
    /// </summary>
    /// <param name="snapshot">Снимок.</param>
    /// <returns>Примитивы.</returns>
    internal IEnumerable<NPrimitiveModel> BuildFromSnapshot(ElementSnapshot snapshot) {
      // Because this is an iterator, the clear runs only when enumeration starts.
      _ports.Clear();
      foreach (var primitive in snapshot.Primitives) {
        yield return primitive;
      }

      // Ports are added only after every primitive has been enumerated, so GetPorts shows the
      // snapshot's ports only once the sequence has been fully consumed.
      _ports.AddRange(snapshot.Ports);
    }

    /// <summary>
    /// Возвращает порты.
    /// </summary>
    /// <returns>Список портов.</returns>
    internal IEnumerable<NPort> GetPorts() {
      // Returns the director's own list, which the next build clears and refills.
      return _ports;
    }

    /// <summary>
    /// Установить начальные данные порта.
    /// </summary>
    /// <param name="port">Порт.</param>
    /// <param name="getSourcePort">Порт должен повторять свойства данного порта.</param>
    protected static void InitializePort(NDiagramElement port, Func<NDiagramElement> getSourcePort) {
      // A null delegate or a null source leaves the port's UniqueId unchanged.
      if (getSourcePort == null) {
        return;
      }

      var sourcePort = getSourcePort.Invoke();

      if (sourcePort == null) {
        return;
      }

      port.UniqueId = sourcePort.UniqueId;
    }

    #endregion

    #region Реализация членов интерфейса ICloneable

    public object Clone() {
      return this;
    }

    #endregion

  }

}
