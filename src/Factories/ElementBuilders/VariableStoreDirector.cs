/*
 * Builds variable-store blocks, the mirror of the load blocks: a subclass supplies the body, and
 * the base class adds one input pin on the left and a centred, ellipsis-trimmed title. The pin
 * type comes from any port the element already has, or the port is marked floating when there is
 * none. VariableStoreDirector draws a body with a pointed left end and rounded right corners.
 * NetVariableStoreDirector replaces the point with a half-ellipse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.Factories.ElementBuilders
{
	[Serializable]
	internal abstract class VariableStoreBaseDirector : ElementBaseDirector
	{
		protected readonly ElementBuilder _elementBuilder;

		protected abstract NPrimitiveModel BuildMainPrimitive(NPointF location, NSizeF size);

		protected VariableStoreBaseDirector(ElementBuilder elementBuilder)
		{
			_elementBuilder = elementBuilder;
		}

		protected override IEnumerable<NPrimitiveModel> ConcreteBuild(Element element)
		{
			var location = element.TopLeft;
			var style = element.GetStyleName();
			var mainPrimitive = BuildMainPrimitive(location, element.DesiredSize);
			mainPrimitive.StyleSheetName = style;
			yield return mainPrimitive;
			var prevPort = element.Ports.Nodes.OfType<PortConnection>().FirstOrDefault();
			// -1 stands for no type, and IsPortFloating is set from the same test.
			var type = prevPort != null ? prevPort.TypeLine : (VariableType) (-1);
			var bounds = mainPrimitive.Bounds;
			const float textAlignment = -2.5f;
			const int pinHeight = 0;
			// The pin lies left of the origin, from x -2.5 to 0 at half the body height, whatever
			// the location. Example: a body height of 5 gives a pin from (-2.5, 2.5) to (0, 2.5).
			var pinPrimitive = _elementBuilder.BuildPinLinePrimitive(textAlignment, (bounds.Height/2) + pinHeight, 0,
				(bounds.Height/2) + pinHeight, Resources.InputName, type, Guid.NewGuid());
			var madePort = new PortConnection(pinPrimitive.UniqueId, pinPrimitive.Name,
				PointIndexMode.UserDefined, 0, PortType.Input, type) { IsPortFloating = type == (VariableType)(-1) };
			ElementBaseDirector.InitializePort(madePort, () => prevPort);
			_ports.Add(madePort);
			yield return pinPrimitive;
			// The title starts 2.5 in from the left so it clears the pointed or curved end.
			var titlePrimitive =
				new EllipsisTextPrimitive(element.Title,
					new NRectangleF(location.X + 2.5f, location.Y, bounds.Width - 2.5f, bounds.Height))
				{
					Style =
						new NStyle()
						{
							TextStyle =
								new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize), Color.Black)
								{
									StringFormatStyle = { HorzAlign = Nevron.HorzAlign.Center, VertAlign = Nevron.VertAlign.Center }
								},
						},
					StyleSheetName = style,
					Name = "textTitle"
				};
			yield return titlePrimitive;
		}
	}

	[Serializable]
	internal sealed class VariableStoreDirector : VariableStoreBaseDirector
	{
		public VariableStoreDirector(ElementBuilder elementBuilder)
			: base(elementBuilder)
		{
		}

		/// <summary>
		/// Example at (0, 0) with size 20 by 5: the outline runs from the point (0, 2.5) to (2.5,
		/// 0) and along the top to (21.8, 0). It rounds the top-right corner with radius 0.7, runs
		/// down the right edge at x 22.5, rounds the bottom-right corner and returns to (2.5, 5),
		/// and closing the figure joins it back to the point.
		/// </summary>
		protected override NPrimitiveModel BuildMainPrimitive(NPointF location, NSizeF size)
		{
			using (var gp = new GraphicsPath())
			{
				const float cornerLength = 0.7f;
				const float deltaLength = 2.5f;
                const float arcDiameter = cornerLength * 2;
				gp.StartFigure();
				gp.AddLines(new[]
				{
					new PointF(location.X, location.Y + size.Height/2),
					new PointF(location.X + deltaLength, location.Y),
					new PointF(location.X + size.Width + deltaLength - cornerLength, location.Y),
				});
				var point = new PointF(location.X + size.Width + deltaLength, location.Y);
				gp.AddArc(point.X - arcDiameter, point.Y, arcDiameter, arcDiameter, 270, 90);
				var point2 = new PointF(location.X + size.Width + deltaLength, location.Y + size.Height);
				gp.AddLine(new PointF(point.X, point.Y + cornerLength), new PointF(point2.X, point2.Y - cornerLength));
				point = point2;
				gp.AddArc(point.X - arcDiameter, point.Y - arcDiameter, arcDiameter, arcDiameter, 0, 90);
				point2 = new PointF(location.X + deltaLength, location.Y + size.Height);
				gp.AddLine(new PointF(point.X - cornerLength, point.Y), new PointF(point2.X, point2.Y));
				gp.CloseAllFigures();
				return new NCustomPath(gp, PathType.ClosedFigure);
			}
		}
	}

	[Serializable]
	internal sealed class NetVariableStoreDirector : VariableStoreBaseDirector
	{
		public NetVariableStoreDirector(ElementBuilder elementBuilder)
			: base(elementBuilder)
		{
		}

		/// <summary>
		/// Starts at (location.X + 2.5, location.Y), then draws the top and right side with rounded
		/// corners as VariableStoreDirector does and returns along the bottom. It ends with the
		/// left half of an ellipse 5 wide and size.Height tall, swept from bottom to top, so its
		/// leftmost point reaches location.X.
		/// </summary>
		protected override NPrimitiveModel BuildMainPrimitive(NPointF location, NSizeF size)
		{
			var point1 = new PointF(location.X + 2.5f, location.Y);
			var point2 = new PointF(location.X + 2.5f, location.Y + size.Height);
			using (var gp = new GraphicsPath())
			{
				const float deltaLength = 2.5f;				
				const float arcDiameter = 1.4f;
				const float cornerLength = 0.7f;
				gp.StartFigure();
				var point = new PointF(location.X + size.Width + deltaLength, location.Y);
				gp.AddLine(point1, new PointF(point.X - cornerLength, point.Y));
				var point22 = point;
				gp.AddArc(point22.X - arcDiameter, point22.Y, arcDiameter, arcDiameter, 270, 90);
				point = new PointF(location.X + size.Width + deltaLength, location.Y + size.Height);
				gp.AddLine(new PointF(point22.X, point22.Y + cornerLength), new PointF(point.X, point.Y - cornerLength));
				point22 = point;
				gp.AddArc(point22.X - arcDiameter, point22.Y - arcDiameter, arcDiameter, arcDiameter, 0, 90);
				gp.AddLine(new PointF(point.X - cornerLength, point.Y), point2);
				gp.AddArc(point1.X - deltaLength, point1.Y, deltaLength * 2, size.Height, 90, 180);
				gp.CloseAllFigures();
				return new NCustomPath(gp, PathType.ClosedFigure);
			}
		}
	}
}
