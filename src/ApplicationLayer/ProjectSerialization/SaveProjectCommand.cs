/*
 * Carries the settings for one project save: whether it is a save-as, the project, the message
 * output, the presenter and the storage format. The private constructor makes callers use the
 * factories. AsNewProject builds a save-as with no format; FromFormat builds a plain save in a
 * given format. ChangeProject makes a new command for another project and format and keeps the
 * other settings.
 */
using System;
using ProgramRelayFBD.DomainLayer.Project;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization
{
    public class SaveProjectCommand
    {
        public bool SaveAs { get; }
        public OpenedOrCreatedProject Project { get; }
        public IMessageStreamOut MessageStreamOut { get; }
        public ISerializationPresenter SerializationPresenter { get; }
        /// <summary>
        /// Always StorageFormat.None for commands made by AsNewProject.
        /// </summary>
        public StorageFormat Format { get; }

        private SaveProjectCommand(bool saveAs, OpenedOrCreatedProject project,
            IMessageStreamOut messageStreamOut,
            ISerializationPresenter serializationPresenter,
            StorageFormat format)
        {
            SaveAs = saveAs;
            // Project and message stream are required; the serialization presenter is not checked
            // and may be null.
            Project = project ?? throw new ArgumentNullException(nameof(project));
            MessageStreamOut = messageStreamOut ??
                throw new ArgumentNullException(nameof(messageStreamOut));
            SerializationPresenter = serializationPresenter;
            Format = format;
        }

        internal static SaveProjectCommand AsNewProject(OpenedOrCreatedProject project,
            IMessageStreamOut messageStreamOut,
            ISerializationPresenter serializationPresenter)
        {
            return new SaveProjectCommand(true, project, messageStreamOut,
                serializationPresenter, StorageFormat.None);
        }

        internal static SaveProjectCommand FromFormat(StorageFormat format,
            OpenedOrCreatedProject project,
            IMessageStreamOut messageStreamOut,
            ISerializationPresenter serializationPresenter)
        {
            return new SaveProjectCommand(false, project, messageStreamOut,
                serializationPresenter, format);
        }

        /// <summary>
        /// Returns a new command rather than changing this one; SaveAs, message stream and
        /// presenter are copied, and a null project throws ArgumentNullException.
        /// </summary>
        public SaveProjectCommand ChangeProject(OpenedOrCreatedProject project,
            StorageFormat format)
        {
            return new SaveProjectCommand(SaveAs, project, MessageStreamOut,
                SerializationPresenter, format);
        }
    }
}
