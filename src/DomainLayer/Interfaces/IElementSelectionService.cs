/*
 * Registers an element for online debugging.
 */
namespace ProgramRelayFBD.DomainLayer.Interfaces;

public interface IElementSelectionService
{
    void RegisterElementToOnlineDebugging(Element builderElement);
}
