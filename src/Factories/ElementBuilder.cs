using Nevron;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace ProgramRelayFBD.Factories {

  /// <summary>
  /// Предоставляет построитель частей элемент.
  /// </summary>
  [Serializable]
  public sealed class ElementBuilder {
    /// <summary>
    /// The diameter must stay twice the radius; the arcs are drawn with the diameter and the
    /// straight edges are shortened by the radius.
    /// </summary>
    internal const float RoundingRadius = 0.7f;
    internal const float RoundingDiameter = 1.4f;

    internal static ElementBuilder Instance {
      get { return _instance; }
    }

    private ElementBuilder() {
    }

    /// <summary>
    /// Создает экземпляр закругленного прямоугольника.
    /// </summary>
    /// <param name="rect">Координаты и размерность прямоугольника.</param>
    /// <returns>Примитив.</returns>
    internal NPrimitiveModel BuildRectanglePrimitive(NRectangleF rect) {
      using (var path = new GraphicsPath()) {
        path.StartFigure();

        PointF startPoint = rect.Location.ToPointF();

        // Corners are drawn clockwise from the top-left, one 90° arc each at 180°, 270°, 0° and
        // 90°. A rectangle narrower or shorter than 1.4 makes the edges overlap.
        path.AddArc(startPoint.X, startPoint.Y, RoundingDiameter, RoundingDiameter, 180, 90);
        PointF endPoint = rect.RightTop.ToPointF();
        path.AddLine(new PointF(startPoint.X + RoundingRadius, startPoint.Y), new PointF(endPoint.X - RoundingRadius, endPoint.Y));

        startPoint = endPoint;
        path.AddArc(startPoint.X - RoundingDiameter, startPoint.Y, RoundingDiameter, RoundingDiameter, 270, 90);
        endPoint = rect.RightBottom.ToPointF();
        path.AddLine(new PointF(startPoint.X, startPoint.Y + RoundingRadius), new PointF(endPoint.X, endPoint.Y - RoundingRadius));

        startPoint = endPoint;
        path.AddArc(startPoint.X - RoundingDiameter, startPoint.Y - RoundingDiameter, RoundingDiameter, RoundingDiameter, 0, 90);
        endPoint = rect.LeftBottom.ToPointF();
        path.AddLine(new PointF(startPoint.X - RoundingRadius, startPoint.Y), new PointF(endPoint.X + RoundingRadius, endPoint.Y));

        startPoint = endPoint;
        path.AddArc(startPoint.X, startPoint.Y - RoundingDiameter, RoundingDiameter, RoundingDiameter, 90, 90);

        // CloseAllFigures adds the left edge from the bottom-left arc back up to the start.
        path.CloseAllFigures();

        var nCustomPath = new NCustomPath(path, PathType.Closed);
        // The move puts the path's bounding box back at rect's origin, whatever offset the arcs
        // gave it.
        nCustomPath.FastTranslate(rect.X - nCustomPath.Location.X, rect.Y - nCustomPath.Location.Y);

        return nCustomPath;
      }
    }

    /// <summary>
    /// Создает экземпляр многоугольника.
    /// </summary>
    /// <param name="points">Точки.</param>
    /// <returns>Примитив.</returns>
    internal NPrimitiveModel BuildPolygonPrimitive(NPointF[] points) {
      return new NPolygonPath(points);
    }

    /// <summary>
    /// Создает экземпляр надписи переменной ввода.
    /// </summary>
    /// <param name="text">Надпись.</param>
    /// <param name="rect">Координаты и размерность надписи.</param>
    /// <returns>Примитив.</returns>
    internal NPrimitiveModel BuildInputTextPrimitive(string text, NRectangleF rect) {
      // Left-aligned input labels are shifted 2 units right so they clear the block edge.
      var textPrimitive = new NTextPrimitive(text, rect)
      {
         Style = new NStyle
         {
            TextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize), Color.Black)
            {
               StringFormatStyle = {HorzAlign = HorzAlign.Left, VertAlign = VertAlign.Center},
               Offset = new NPointL(2.0f, 0.0f)
            }
         }
      };

      return textPrimitive;
    }

    /// <summary>
    /// Создает экземпляр линии порта.
    /// </summary>
    /// <param name="startX">X координата начальной точки линии.</param>
    /// <param name="startY">Y координата начальной точки линии.</param>
    /// <param name="endX">X координата конечной точки линии.</param>
    /// <param name="endY">Y координата конечной точки линии.</param>
    /// <param name="name">Имя.</param>
    /// <param name="inputType">Тип переменной.</param>
    /// <param name="uniqueId">Уникальный идентификатор.</param>
    /// <returns>Примитив.</returns>
    internal NPrimitiveModel BuildPinLinePrimitive(float startX, float startY, float endX, float endY, string name, VariableType inputType, Guid uniqueId) {
      NStrokeStyle strokeStyle;

      switch (inputType) {
      case VariableType.Number:
        strokeStyle = new NStrokeStyle(NativeMethods.ColorLong);
        break;

      case VariableType.Float:
        strokeStyle = new NStrokeStyle(NativeMethods.ColorFloat);
        break;

      case VariableType.String:
        strokeStyle = new NStrokeStyle(NativeMethods.ColorPointToString);
        break;

      // Any other type, Unknown included, gets a black pin line.
      default:
        strokeStyle = new NStrokeStyle(Color.Black);
        break;
      }

      // StrokeStyle and DefaultStrokeStyle get the same stroke, so the pin line starts in its type
      // colour.
      return new NMyLinePath(startX, startY, endX, endY) {UniqueId = uniqueId, Name = name, Style = new Connector.NMyStyle {DefaultStrokeStyle = strokeStyle, StrokeStyle = strokeStyle}};
    }

    /// <summary>
    /// Создает экземпляр надписи переменной вывода.
    /// </summary>
    /// <param name="text">Надпись.</param>
    /// <param name="rect">Координаты и размерность надписи.</param>
    /// <returns>Примитив.</returns>
    internal NPrimitiveModel BuildOutputTextPrimitive(string text, NRectangleF rect) {
      var textPrimitive = new NTextPrimitive(text, rect)
      {
         Style = new NStyle
         {
            TextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize), Color.Black)
            {
               StringFormatStyle = {HorzAlign = HorzAlign.Right, VertAlign = VertAlign.Center}
            }
         }
      };

      return textPrimitive;
    }

    /// <summary>
    /// Создает экземпляр надписи заголовка цифрового FBD элемента.
    /// </summary>
    /// <param name="text">Надпись.</param>
    /// <param name="rect">Координаты и размерность надписи.</param>
    /// <param name="fontName">Название шрифта.</param>
    /// <param name="fontSize">Размер шрифта.</param>
    /// <returns>Примитив.</returns>
    internal NPrimitiveModel BuildTitleTextPrimitive(string text, NRectangleF rect, string fontName, float fontSize) {
      var textPrimitive = new NTextPrimitive(text, rect)
      {
         Name = "textTitle",
         Style = new NStyle
         {
            TextStyle = new NTextStyle(new NFontStyle(fontName, fontSize), Color.Black)
            {
               StringFormatStyle = {HorzAlign = HorzAlign.Center, VertAlign = VertAlign.Center},
            }
         }
      };

      return textPrimitive;
    }

    /// <summary>
    /// Создает экземпляр линии.
    /// </summary>
    /// <param name="startX">X координата начальной точки линии.</param>
    /// <param name="startY">Y координата начальной точки линии.</param>
    /// <param name="endX">X координата конечной точки линии.</param>
    /// <param name="endY">Y координата конечной точки линии.</param>
    /// <returns>Примитив.</returns>
    internal NPrimitiveModel BuildLinePrimitive(float startX, float startY, float endX, float endY) {
      return new NLinePath(startX, startY, endX, endY);
    }

    /// <summary>
    /// Создает экземпляр круга цифрового FBD элемента.
    /// </summary>
    /// <param name="center">Координата центра круга.</param>
    /// <param name="size">Размерность круга.</param>
    /// <returns>Примитив.</returns>
    internal NPrimitiveModel BuildCirclePrimitive(NPointF center, NSizeF size) {
      return new NEllipsePath(center, size);
    }

    /// <summary>
    /// Создает экземпляр идентификатора цифрового FBD элемента.
    /// </summary>
    /// <param name="text">Надпись.</param>
    /// <param name="rect">Координаты и размерность надписи.</param>
    /// <param name="fontName">Название шрифта.</param>
    /// <param name="fontSize">Размер шрифта.</param>
    /// <returns>Примитив.</returns>
    internal NPrimitiveModel BuildIdentificatorPrimitive(string text, NRectangleF rect, string fontName, float fontSize) {
      var textPrimitive = new NTextPrimitive(text, rect)
      {
         Name = "textIdentificator",
         Style = new NStyle
         {
            TextStyle = new NTextStyle(new NFontStyle(fontName, fontSize), Color.Black)
            {
               StringFormatStyle = {HorzAlign = HorzAlign.Center, VertAlign = VertAlign.Center},
            }
         }
      };

      return textPrimitive;
    }

    /// <summary>
    /// Создает экземпляр значения переменной ввода.
    /// </summary>
    /// <param name="namePrimitive">Имя значения переменной ввода.</param>
    /// <param name="inputTextPrimitive">Надпись переменной.</param>
    /// <returns>Примитив.</returns>
    internal NPrimitiveModel BuildInputValuePrimitive(string namePrimitive, NPrimitiveModel inputTextPrimitive) {
      var location = inputTextPrimitive.Location;

      // The value box sits 2.5 wide directly left of the input label, with the label's Y and a
      // fixed height of 5.
      return new AutoTextPrimitive(String.Empty, new NRectangleF(location.X - 2.5f, location.Y, 2.5f, 5.0f)) {Name = namePrimitive};
    }

    private static readonly ElementBuilder _instance = new ElementBuilder();
  }

}
