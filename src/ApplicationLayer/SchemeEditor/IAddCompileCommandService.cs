/*
 * Registers commands on ProgramCode around compilation: plain after-compile commands, and
 * before-compile commands of the cancelable command type.
 */
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Commands;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

public interface IAddCompileCommandService
{
    void AddAfterCompileCommand(ICommand<ProgramCode> command);
    void AddBeforeCompileCommand(ICanceledCommand<ProgramCode> command);
}
