/*
 * Maps a file name's extension to the storage format for projects or macro templates. Matching is
 * exact and case-sensitive, so ".OWL" throws NotSupportedException just as an unknown extension
 * does. A null name yields None, while a name without an extension gives an empty string and also
 * throws.
 */
using System;
using System.IO;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization
{
    internal sealed class DetermineStorageFormat
    {
        public StorageFormat DetermineByProjectFileName(string fileName)
        {
            return Path.GetExtension(fileName) switch
            {
                ".owle" => StorageFormat.Json,
                ".owl" => StorageFormat.Binary,
                ".aql" => StorageFormat.Json,
                null => StorageFormat.None,
                _ => throw new NotSupportedException(Resources.CannotOpenFileDueFormat)
            };
        }

        public StorageFormat DetermineByMacroTemplateFileName(string fileName)
        {
            return Path.GetExtension(fileName) switch
            {
                ".tple" => StorageFormat.Json,
                ".tpl" => StorageFormat.Binary,
                null => StorageFormat.None,
                _ => throw new NotSupportedException()
            };
        }
    }
}
