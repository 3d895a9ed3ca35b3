/*
 * Decides which type names a new macro may use when it is built from a drawing document. A macro
 * document allows all of its registered types. Other documents drop the group's types from their
 * device description and keep only those the macro description also has.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.DomainLayer.Macroes;

public sealed class GetAllowedTypeNamesForMacroCreatingService
{
	private readonly DeviceDescription _macroDescription;
    public GetAllowedTypeNamesForMacroCreatingService(DeviceDescription macroDescription) => _macroDescription = macroDescription;

    public IEnumerable<string> GetByDocument(NDrawingDocument document, string groupName, string typeNamespace)
    {
	    if (document is not DrawingDocument drawingDocument)
	    {
		    throw new InvalidOperationException(nameof(drawingDocument));
	    }

	    var exceptCurrent = drawingDocument.ListTypesWithIdentificator.Select(item => item.Key);
	    if (drawingDocument is Macro)
	    {
		    return exceptCurrent;
	    }

	    var dependencies = drawingDocument.DeviceDescription.listElements
		    .Where(item => item.NameGroup.Equals(groupName, StringComparison.InvariantCultureIgnoreCase))
		    .Select(item => typeNamespace + item.NameType)
		    .ToList();

	    var currentOnly = _macroDescription.listElements
		    .Where(item => item.NameGroup.Equals(groupName, StringComparison.InvariantCultureIgnoreCase))
		    .Select(item => typeNamespace + item.NameType)
		    .Intersect(dependencies);

	    // For example, document types A, B, C with device group types B, C and macro group types
	    // C, D give dependencies B, C, currentOnly C, and the result A, C.
	    return exceptCurrent.Except(dependencies).Concat(currentOnly);
    }
}
