/*
 * Keeps diagram connectors padded with duplicate end points while they are being edited, and
 * strips those duplicates afterward. Padding happens when a selected connector is hovered or an
 * element starts moving. Stripping happens on mouse leave, and after a move, when each connector
 * of the element is first run through the point rule chain. Point edits happen between
 * PauseServices and ResumeServices on the supplied services list. Start, Stop and Pause attach or
 * detach the four drawing event handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.Behaviors
{
    internal sealed class ConnectorPointsService : INService, INReferenceProvider
    {
        private readonly NDrawingDocument _drawing;
        /// <summary>
        /// Set on the first mouse move over a selected connector and cleared on leave, so points
        /// are added once per hover and removed only if they were added.
        /// </summary>
        private bool _mouseEntered;
        private readonly BasePointsRule _rule;

        private readonly List<INService> _services;
        private ServiceStatus _status = ServiceStatus.Stopped;

        public ConnectorPointsService(NDrawingDocument drawing, IEnumerable<INService> services,
            BasePointsRule rule, bool started)
        {
            if (drawing == null)
            {
                throw new ArgumentNullException(nameof(drawing));
            }

            _drawing = drawing;
            _rule = rule;
            // The services are copied into a list once; later changes to the caller's sequence are
            // not seen.
            _services = services.ToList();
            if (started)
            {
                Start();
            }
        }

        private void OnEventSinkServiceNodeBoundsChanging(NNodeBoundsCancelEventArgs args)
        {
            if (!(args.Node is Element element))
            {
                return;
            }

            // Only connectors with fewer than three points are padded here, and OfType skips
            // connectors that are not Connector.
            foreach (var connector in element.GetConnectors(true).OfType<Connector>()
                .Where(item => item.Points.Length < 3))
            {
                AddAdditionalPoints(connector);
            }
        }

        private void OnEventSinkServiceNodeBoundsChanged(NNodeEventArgs args)
        {
            if (!(args.Node is Element element))
            {
                return;
            }

            // Posted to the current SynchronizationContext, so the rule chain and stripping run
            // after the bounds-changed notification returns rather than inside it. ResumeServices
            // runs in finally even if a connector update throws.
            SynchronizationContext.Current.Post(a =>
            {
                try
                {
                    _services.PauseServices();
                    foreach (NRoutableConnector connector in element.GetConnectors(true))
                    {
                        connector.Points = RemoveAdditionalPoints(_rule.Run(connector.Points)).ToArray();
                    }
                }
                finally
                {
                    _services.ResumeServices();
                }
            }, null);
        }

        private void OnEventSinkServiceNodeMouseLeave(NNodeViewEventArgs args)
        {
            if (!_mouseEntered)
            {
                return;
            }

            if (!(args.Node is NRoutableConnector connector))
            {
                return;
            }

            try
            {
                _services.PauseServices();
                connector.Points = RemoveAdditionalPoints(connector.Points).ToArray();
            }
            finally
            {
                // Cleared in finally, so an exception during the point update does not leave the
                // hover flag set.
                _mouseEntered = false;
                _services.ResumeServices();
            }
        }

        private void OnEventSinkServiceNodeMouseMove(NNodeMouseEventArgs args)
        {
            if (_mouseEntered)
            {
                return;
            }

            var drawingView = (NDrawingView) args.View;
            if (!(args.Node is NRoutableConnector connector))
            {
                return;
            }

            if (!drawingView.Selection.Nodes.Contains(connector))
            {
                return;
            }

            _mouseEntered = true;
            AddAdditionalPoints(connector);
        }

        internal void AddAdditionalPoints(NRoutableConnector connector)
        {
            // Works on a snapshot, so the start-side checks below see the original indices even
            // after points are appended at the end. With EndPoint and StartPoint equal to the last
            // and first points, [A,B] becomes [A,A,A,B,B,B]. An end that already has two equal
            // points gets one more. A two-point connector with equal points gets none.
            var points = connector.Points.ToArray();
            if (points.Length < 2)
            {
                return;
            }

            _services.PauseServices();
            var hasPoints = points.Length > 2;
            try
            {
                if (!points[points.Length - 1].Equals(points[points.Length - 2]))
                {
                    connector.AddPoint(connector.EndPoint);
                    connector.AddPoint(connector.EndPoint);
                }
                else if (hasPoints && !points[points.Length - 2].Equals(points[points.Length - 3]))
                {
                    connector.AddPoint(connector.EndPoint);
                }

                if (!points[0].Equals(points[1]))
                {
                    connector.InsertPoint(0, connector.StartPoint);
                    connector.InsertPoint(0, connector.StartPoint);
                }
                else if (hasPoints && !points[1].Equals(points[2]))
                {
                    connector.InsertPoint(0, connector.StartPoint);
                }
            }
            finally
            {
                _services.ResumeServices();
            }
        }

        internal IEnumerable<NPointF> RemoveAdditionalPoints(IEnumerable<NPointF> connectorPoints)
        {
            // Collapses consecutive equal points among the first three while more than four
            // remain. It then reverses the list and does the same among the last three while more
            // than two remain, and reverses back. Trace with A=(10,10), B=(50,10): [A,A,A,B,B,B]
            // loses two A's to give [A,B,B,B]; reversed, [B,B,B,A] loses two B's, and the result
            // is [A,B].
            var points = connectorPoints.ToList();

            var prevPoint = new NPointF(0, 0);
            foreach (var startPoint in GetPoints(points, 3, 4))
            {
                if (startPoint.Equals(prevPoint))
                {
                    points.Remove(prevPoint);
                }

                prevPoint = startPoint;
            }

            points.Reverse();
            foreach (var endPoint in GetPoints(points, 3, 2))
            {
                if (endPoint.Equals(prevPoint))
                {
                    points.Remove(prevPoint);
                }

                prevPoint = endPoint;
            }

            points.Reverse();
            return points;
        }

        private static IEnumerable<NPointF> GetPoints(ICollection<NPointF> collection, int count, int minPoints)
        {
            // The list is copied before TakeWhile, but collection.Count is read lazily for each
            // item, so the count limit sees removals made by the caller's loop.
            return collection.ToList()
                .TakeWhile((pt, index) => index < count && collection.Count > minPoints);
        }

        private void DetachFromEvents()
        {
            _drawing.EventSinkService.NodeBoundsChanging -= OnEventSinkServiceNodeBoundsChanging;
            _drawing.EventSinkService.NodeBoundsChanged -= OnEventSinkServiceNodeBoundsChanged;
            _drawing.EventSinkService.NodeMouseLeave -= OnEventSinkServiceNodeMouseLeave;
            _drawing.EventSinkService.NodeMouseMove -= OnEventSinkServiceNodeMouseMove;
        }

        public object ProvideReference(Type referenceType)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Start does nothing if already started. Resume and Restart both call it, which reattaches
        /// the handlers after Pause or Stop.
        /// </summary>
        public void Start()
        {
            if (_status == ServiceStatus.Started)
            {
                return;
            }

            _drawing.EventSinkService.NodeBoundsChanging += OnEventSinkServiceNodeBoundsChanging;
            _drawing.EventSinkService.NodeBoundsChanged += OnEventSinkServiceNodeBoundsChanged;
            _drawing.EventSinkService.NodeMouseLeave += OnEventSinkServiceNodeMouseLeave;
            _drawing.EventSinkService.NodeMouseMove += OnEventSinkServiceNodeMouseMove;
            _status = ServiceStatus.Started;
        }

        public void Stop()
        {
            if (_status == ServiceStatus.Started)
            {
                DetachFromEvents();
            }

            _status = ServiceStatus.Stopped;
        }

        /// <summary>
        /// Detaches only when started, so pausing a stopped service still marks it Paused, and
        /// Resume then starts it.
        /// </summary>
        public void Pause()
        {
            if (_status == ServiceStatus.Started)
            {
                DetachFromEvents();
            }

            _status = ServiceStatus.Paused;
        }

        public void Resume()
        {
            Start();
        }

        public void Restart()
        {
            Start();
        }

        public string Name { get; set; }

        public ServiceStatus Status => _status;
    }
}
