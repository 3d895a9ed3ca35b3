/*
 * Saves a macro through a serialization view with message output, or saves it under a new name
 * using the main presenter.
 */
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Macroes;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public interface ISaveMacroService
{
    Task Save(Macro macro, ISerializationView mainView, IMessageStreamOut messageStreamOut);

    Task SaveAs(Macro macro, string newName, IMainPresenter mainPresenter);
}
