/*
 * Registers mouse actions for scheme elements in a document through the element mouse action
 * service passed in.
 */
using System.Collections.Generic;
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;

namespace ProgramRelayFBD.ApplicationLayer.Simulation;

public interface IRegisterMouseActionService
{
    void RegisterByElements(IEnumerable<Element> elements, IElementMouseActionService elementMouseActionService,
        NDocument document);
}
