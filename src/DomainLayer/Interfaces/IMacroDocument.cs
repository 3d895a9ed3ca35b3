/*
 * Exposes a macro document's id, last update id, name and active layer nodes.
 */
using Nevron.Diagram;

namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IMacroDocument
{
	Guid UniqueId { get; }
	Guid IdLastUpdating { get; }
	string DocumentName { get; }

	IEnumerable<NDiagramElement> GetActiveLayerNodes();
}
