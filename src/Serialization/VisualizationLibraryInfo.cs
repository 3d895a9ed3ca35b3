/*
 * Serializable, immutable record of a file name, a class name and an arbitrary data object, all
 * set by the constructor and exposed through read-only properties.
 */
using System;

namespace ProgramRelayFBD.Serialization
{
    [Serializable]
    public sealed class VisualizationLibraryInfo
    {
        private readonly string fileName;
        private readonly string nameClass;
        private readonly object data;

        public object Data => data;

        public string NameClass => nameClass;

        public string FileName => fileName;

        public VisualizationLibraryInfo(string fileName, string nameClass, object data)
        {
            this.fileName = fileName;
            this.nameClass = nameClass;
            this.data = data;
        }
    }
}
