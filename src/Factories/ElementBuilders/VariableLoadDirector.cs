/*
 * Builds variable-load blocks: a body shape supplied by a subclass, one output pin on its right
 * and a centred, ellipsis-trimmed title. The base class reuses the pin type of any port the
 * element already has. VariableLoadDirector draws an arrow-tipped body with rounded left corners.
 * NetVariableLoadDirector draws a body whose right end is a half-ellipse.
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
	internal abstract class VariableLoadBaseDirector : ElementBaseDirector
	{
		protected readonly ElementBuilder _elementBuilder;

		/// <summary>
		/// Both subclasses extend their outline 2.5 past size.Width on the right, and ConcreteBuild
		/// starts the output pin at the resulting bounds width.
		/// </summary>
		protected abstract NPrimitiveModel BuildMainPrimitive(NPointF location, NSizeF size);

		protected VariableLoadBaseDirector(ElementBuilder elementBuilder)
		{
			_elementBuilder = elementBuilder;
		}

		protected override IEnumerable<NPrimitiveModel> ConcreteBuild(Element element)
		{
			var location = element.TopLeft;
			var styleName = element.GetStyleName();
			var mainPrimitive = BuildMainPrimitive(location, element.DesiredSize);
			mainPrimitive.StyleSheetName = styleName;
			yield return mainPrimitive;
			// The first existing PortConnection supplies the type; with none, the type is -1 and
			// the new port is flagged floating.
			var prevPort = element.Ports.Nodes.OfType<PortConnection>().FirstOrDefault();
			var type = prevPort != null ? prevPort.TypeLine : (VariableType)(-1);
			var bounds = mainPrimitive.Bounds;
			const int pinHeight = 0;
            const float deltaLength = 2.5f;
			// The pin coordinates use only the size of the body's bounds, not the location, and
			// run 2.5 out from the right edge at half height. Example: bounds of 22.5 by 5 give a
			// pin from (22.5, 2.5) to (25, 2.5).
			var pinPrimitive = _elementBuilder.BuildPinLinePrimitive(bounds.Width, (bounds.Height / 2) + pinHeight, bounds.Width + deltaLength, (bounds.Height / 2) + pinHeight, Resources.OutputName, type, Guid.NewGuid());
			var madePort = new PortConnection(pinPrimitive.UniqueId, pinPrimitive.Name,
				PointIndexMode.Last, 0, PortType.Output, type) { IsPortFloating = type == (VariableType)(-1) };
			// The previous port reaches the shared initializer through a delegate before the new
			// port is registered.
			ElementBaseDirector.InitializePort(madePort, () => prevPort);
			_ports.Add(madePort);
			yield return pinPrimitive;
			// The title spans the body minus the 2.5-wide tip, so the text stays clear of it.
			var titlePrimitive =
				new EllipsisTextPrimitive(element.Title,
					new NRectangleF(location.X, location.Y, bounds.Width - deltaLength, bounds.Height))
				{
					Style =
						new NStyle()
						{
							TextStyle =
								new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize),
									Color.Black)
								{
									StringFormatStyle = { HorzAlign = Nevron.HorzAlign.Center, VertAlign = Nevron.VertAlign.Center },
								},
						},
					StyleSheetName = styleName,
					Name = "textTitle"
				};
			yield return titlePrimitive;
		}
	}

	[Serializable]
	internal sealed class VariableLoadDirector : VariableLoadBaseDirector
	{
		public VariableLoadDirector(ElementBuilder elementBuilder)
			: base(elementBuilder)
		{
		}

		/// <summary>
		/// Example at (0, 0) with size 20 by 5: the lines run (20, 0), tip (22.5, 2.5), (20, 5),
		/// (0.7, 5). Quarter arcs of radius 0.7 then round the bottom-left and top-left corners,
		/// and closing the figure draws the top edge back to (20, 0).
		/// </summary>
		protected override NPrimitiveModel BuildMainPrimitive(NPointF location, NSizeF size)
		{
			using (var gp = new GraphicsPath())
			{
			    const float deltaLength = 2.5f;
                const float cornerLength = 0.7f;
                const float arcDiameter = cornerLength * 2;
                gp.StartFigure();

				gp.AddLines(new[]
				{
					new PointF(location.X + size.Width, location.Y),
					new PointF(location.X + size.Width + deltaLength, location.Y + size.Height/2),
					new PointF(location.X + size.Width, location.Y + size.Height),
					new PointF(location.X + cornerLength, location.Y + size.Height),
				});
				var point = new PointF(location.X, location.Y + size.Height);
				gp.AddArc(point.X, point.Y - arcDiameter, arcDiameter, arcDiameter, 90, 90);
				var point2 = new PointF(location.X, location.Y);
				gp.AddLine(new PointF(point.X, point.Y - cornerLength), new PointF(point2.X, point2.Y + cornerLength));
				point = point2;
				gp.AddArc(point.X, point.Y, arcDiameter, arcDiameter, 180, 90);
				gp.CloseAllFigures();
				return new NCustomPath(gp, PathType.ClosedFigure);
			}
		}
	}

	[Serializable]
	internal sealed class NetVariableLoadDirector : VariableLoadBaseDirector
	{
		public NetVariableLoadDirector(ElementBuilder elementBuilder)
			: base(elementBuilder)
		{
		}

		/// <summary>
		/// The right end is the right half of an ellipse 5 wide and size.Height tall, centred on x
		/// = location.X + size.Width and swept from top to bottom, so it bulges 2.5 past the width.
		/// The left corners are rounded with radius 0.7, as in VariableLoadDirector.
		/// </summary>
		protected override NPrimitiveModel BuildMainPrimitive(NPointF location, NSizeF size)
		{
			var point1 = new PointF(location.X + size.Width, location.Y);
			var point2 = new PointF(location.X + size.Width, location.Y + size.Height);
			using (var gp = new GraphicsPath())
			{
				const float deltaLength = 2.5f;
				const float arcDiameter = 1.4f;
				const float cornerLength = 0.7f;
				gp.StartFigure();
				gp.AddArc(point1.X - deltaLength, point1.Y, deltaLength*2, size.Height, 270, 180);
				var point = new PointF(location.X, location.Y + size.Height);
				gp.AddLine(point2, new PointF(point.X + cornerLength, point.Y));
				var point22 = point;
				gp.AddArc(point22.X, point22.Y - arcDiameter, arcDiameter, arcDiameter, 90, 90);
				point = new PointF(location.X, location.Y);
				gp.AddLine(new PointF(point22.X, point22.Y - cornerLength), new PointF(point.X, point.Y + cornerLength));
				point22 = point;
				gp.AddArc(point22.X, point22.Y, arcDiameter, arcDiameter, 180, 90);
				gp.AddLine(new PointF(point.X + cornerLength, point.Y), point1);
				gp.CloseAllFigures();
				return new NCustomPath(gp, PathType.ClosedFigure);
			}
		}
	}
}
