/*
 * Carries the inputs for opening a project: the file name, the storage format and the message,
 * visualization, serialization and progress collaborators. A null or empty file name throws
 * ArgumentException. A missing progress presenter is replaced with an EmptyProgressPresenter, so
 * handlers can report progress without null checks.
 */
using System;
using Owen.ExternalInterfaces.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.ProjectSerialization;

public class OpenProjectCommand
{
    public string FileName { get; }

    public IMessageAdapter MessageStreamOut { get; }

    /// <summary>
    /// Unlike the other properties, this one is settable after construction.
    /// </summary>
    public IProgressPresenter ProgressPresenter { get; set; }

    public ILoadVisualizationModuleService LoadVisualizationModuleService { get; }

    public ISerializationPresenter SerializationPresenter { get; }

    public StorageFormat StorageFormat { get; }

    public OpenProjectCommand(StorageFormat storageFormat, string fileName, IMessageAdapter messageStreamOut, ILoadVisualizationModuleService loadVisualizationModuleService, ISerializationPresenter serializationPresenter, IProgressPresenter progressPresenter = null)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            throw new ArgumentException("fileName");
        }
        FileName = fileName;
        MessageStreamOut = messageStreamOut;
        LoadVisualizationModuleService = loadVisualizationModuleService;
        SerializationPresenter = serializationPresenter;
        StorageFormat = storageFormat;
        ProgressPresenter = progressPresenter ?? new EmptyProgressPresenter();
    }
}
