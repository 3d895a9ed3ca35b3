using System.Diagnostics.CodeAnalysis;

namespace ProgramRelayFBD.Helper
{
    /// <summary>
    /// Представляет класс информации о странице справочника
    /// </summary>
    [SuppressMessage("Minor Code Smell", "S3459:Unused private types or members should be removed", Justification = "ВАЖНО! используется при сериализации")]
    public sealed class HelpPageCollectionItem
    {
        private string _id = null!;
        private string _fileName = null!;

        /// <summary>
        /// Имя файла
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set => _fileName = value;
        }

        /// <summary>
        /// Идентификатор
        /// </summary>
        public string Id
        {
            get => _id;
            set => _id = value;
        }
    }
}
