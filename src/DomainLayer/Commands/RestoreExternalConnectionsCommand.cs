/*
 * Reconnects each macro port whose element id is a key in the dictionary to every external port
 * recorded under that id. Each connection uses the connector factory stored with its port. The
 * ports are selected before progress is reset, so the progress total equals the number of matching
 * ports.
 */
using Owen.General.Interfaces;

using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Macroes;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.DomainLayer.Commands
{
    public class RestoreExternalConnectionsCommand : IReplaceLogicWithMacroCommand
    {
        private readonly Dictionary<Guid, IEnumerable<(IConnectorFactory, PortConnection)>> _externalConnetionsDictionary;

        public RestoreExternalConnectionsCommand(Dictionary<Guid, IEnumerable<(IConnectorFactory,PortConnection)>> externalConnetionsDictionary)
        {
            _externalConnetionsDictionary = externalConnetionsDictionary;
        }

        public void Excecute(DrawingDocument document, ElementMacro element, IProgressHost<int> progress)
        {
            var connectors = element.Ports.Nodes.OfType<PortConnection>().Where(p => _externalConnetionsDictionary.ContainsKey(p.UniqueIdElement)).ToList();
            progress.Reset(Properties.Resources.ConnectingElements, connectors.Count);
            foreach (var connector in connectors)
            {
                // Progress is reported before this port's connections are made, so the last step
                // shows as done before the last port is wired.
                progress.Report(progress.Value + 1);
                // Item1 is the connector factory and Item2 is the external port. A key with an
                // empty sequence still advances progress but connects nothing.
                foreach (var item in _externalConnetionsDictionary[connector.UniqueIdElement])
                    document.Connect(connector, item.Item2, item.Item1);
            }
        }
    }
}
