/*
 * Undoable command that joins a routable connector to ports on shapes in a drawing document,
 * remembering each end only as unique ids. UnExecute records the shape and port ids the two plugs
 * currently hold, then disconnects both plugs. A later Execute looks those ids up again in the
 * active layer and reconnects, so UnExecute must have run before Execute can connect anything.
 * Both directions tell the main form that the program needs updating.
 */
using System;
using Nevron.Diagram;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.CommandAction
{
    internal class ConnectAction : IHistoryCommand
    {
        private readonly NDrawingDocument _document;
        private readonly NRoutableConnector _connector;
        /// <summary>
        /// Filled only by Initialize; Guid.Empty means that end is skipped, so an Execute before
        /// any UnExecute connects nothing.
        /// </summary>
        private Guid _startPortUniqueId;
        private Guid _endPortUniqueId;
        private Guid _startShapeUniqueId;
        private Guid _endShapeUniqueId;

        public ConnectAction(NDrawingDocument document, NRoutableConnector connector)
        {
            if (document == null)
                throw new ArgumentNullException("document");
            if (connector == null)
                throw new ArgumentNullException("connector");
            _document = document;
            _connector = connector;
        }

        public virtual bool Execute()
        {
            if (_connector.Drawing == null)
                throw new InvalidOperationException(Resources.DrawingConnectorCanNotBeNull);
            _connector.Tag = null;
            // The shape is found again in the active layer by id rather than held by reference,
            // and a missing shape or port throws. A port id is ignored when its shape id is empty.
            if (_startShapeUniqueId != Guid.Empty)
            {
                var startShape = (Nevron.Diagram.NShape)_document.ActiveLayer.GetChildFromUniqueId(_startShapeUniqueId);
                if (startShape == null)
                    throw new InvalidOperationException(String.Format(Resources.ELementIdNotFound, _startShapeUniqueId));
                if (_startPortUniqueId != Guid.Empty)
                {
                    var startPort = (NPort)startShape.Ports.GetChildFromUniqueId(_startPortUniqueId);
                    if (startPort == null)
                        throw new InvalidOperationException(String.Format(Resources.PortNotFound, _startPortUniqueId));
                    _connector.StartPlug.Connect(startPort);
                }
            }
            if (_endShapeUniqueId != Guid.Empty)
            {
                var endShape = (Nevron.Diagram.NShape)_document.ActiveLayer.GetChildFromUniqueId(_endShapeUniqueId);
                if (endShape == null)
                    throw new InvalidOperationException(String.Format(Resources.ELementIdNotFound, _endShapeUniqueId));
                if (_endPortUniqueId != Guid.Empty)
                {
                    var endPort = (NPort)endShape.Ports.GetChildFromUniqueId(_endPortUniqueId);
                    if (endPort == null)
                        throw new InvalidOperationException(String.Format(Resources.PortNotFound, _endPortUniqueId));
                    _connector.EndPlug.Connect(endPort);
                }
            }
            Program.MainForm.SetNeedUpdateProgram();
            return true;
        }

        public virtual bool UnExecute()
        {
            // The ids are read from the plugs' current ports, so they must be captured before the
            // plugs are disconnected.
            Initialize();
            _connector.StartPlug.Disconnect();
            _connector.EndPlug.Disconnect();
            Program.MainForm.SetNeedUpdateProgram();
            return true;
        }

        protected void Initialize()
        {
            // An unconnected plug leaves its earlier ids in place instead of clearing them.
            var startPort = _connector.StartPlug.InwardPort;
            var endPort = _connector.EndPlug.InwardPort;
            if (startPort != null)
            {
                _startShapeUniqueId = ((Nevron.Diagram.NShape)startPort.Shape).UniqueId;
                _startPortUniqueId = startPort.UniqueId;
            }
            if (endPort != null)
            {
                _endShapeUniqueId = ((Nevron.Diagram.NShape)endPort.Shape).UniqueId;
                _endPortUniqueId = endPort.UniqueId;
            }
        }
    }
}
