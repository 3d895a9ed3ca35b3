/*
 * Represents a feedback connector on the diagram, a routable connector that never reroutes
 * automatically. It takes part in execution ordering through IOrderSorting, in the FeedBack group.
 * It finds the input-side port among its two plugs, draws a white arrowhead on a chosen end, and
 * places its execution-order marker at that input port.
 */
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using OrderSorting = System.Collections.Generic.SortedSet<Nevron.Diagram.NShape>;

namespace ProgramRelayFBD
{
    [Serializable]
    internal sealed class FeedBackConnector : Connector, IOrderSorting
    {
        /// <summary>
        /// The factory is created on first access and then shared by all instances.
        /// </summary>
        [NonSerialized]
        static ProgramRelayFBD.Factories.FeedBackConnectorFactory _factory;
        internal static ProgramRelayFBD.Factories.FeedBackConnectorFactory Factory =>
            _factory ?? (_factory = new ProgramRelayFBD.Factories.FeedBackConnectorFactory());

        public FeedBackConnector() { }

        internal FeedBackConnector(RoutableConnectorType type)
            : base(type, RerouteAutomatically.Never) { }

        internal FeedBackConnector(RoutableConnectorType type, NPointF[] points)
            : base(type, points) { }

        /// <summary>
        /// Checks the end plug before the start plug and returns the first one attached to an Input
        /// PortConnection; if neither is, it throws InvalidOperationException.
        /// </summary>
        internal PortConnection GetInputPort()
        {
            PortConnection port = (new[]
            {
                EndPlug.InwardPort as PortConnection,
                StartPlug.InwardPort as PortConnection
            })
            .Where(item => item != null)
            .FirstOrDefault(item => item.TypePort == PortType.Input);

            if (port == null)
            {
                throw new InvalidOperationException(ProgramRelayFBD.Properties.Resources.DelayLineInputPortNotDefined);
            }

            return port;
        }

        internal readonly static NColorFillStyle ArrowFillStyle = new NColorFillStyle(Color.White);

        /// <summary>
        /// Puts the feedback arrowhead on whichever end of the connector holds the plug, with a
        /// white fill and an outline in the connector's stroke colour; a plug on neither end
        /// changes nothing.
        /// </summary>
        internal static void SetArrow(NShape connector, NPlug plug)
        {
            if (connector.EndPlug == plug)
            {
                connector.Style.EndArrowheadStyle = new NArrowheadStyle(ArrowheadShape.Arrow,
                    "feedback", new NSizeL(6, 6), ArrowFillStyle, new NStrokeStyle(connector.Style.StrokeStyle.Color));
            }
            else if (connector.StartPlug == plug)
            {
                connector.Style.StartArrowheadStyle = new NArrowheadStyle(ArrowheadShape.Arrow,
                "feedback", new NSizeL(6, 6), ArrowFillStyle, new NStrokeStyle(connector.Style.StrokeStyle.Color));
            }
        }

        public GroupOrder OrderGroup => GroupOrder.FeedBack;

        int orderExecution;
        public int Order { get => orderExecution; set => orderExecution = value; }

        /// <summary>
        /// The marker is an 8 by 6 rectangle centred on the input port, so a port at (100, 50)
        /// gives corners (96, 47) and (104, 53). It throws if no input port is found.
        /// </summary>
        public ShapeOrderExecution CreateOrderShapes(int executionOrder)
        {
            var point = GetInputPort().Location;
            var rect = new NRectangleF((float)point.X - 4f, (float)point.Y - 3, 8, 6);

            return new ShapeOrderExecution(rect, this) { ExecutionOrder = executionOrder };
        }
    }
}
