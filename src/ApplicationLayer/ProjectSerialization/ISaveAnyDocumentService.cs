/*
 * Saves any IDocument asynchronously, using a serialization view, a message output stream and a
 * serialization presenter.
 */
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public interface ISaveAnyDocumentService
{
    Task Save(IDocument document, ISerializationView mainView, IMessageStreamOut messageStreamOut,
        ISerializationPresenter serializationPresenter);
}
