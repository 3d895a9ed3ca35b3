/*
 * Kinds of linker change; Remove is the only member, with value 0.
 */
namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;

public enum LinkerChangeAction
{
    Remove,
}
