using System;
using System.IO;

namespace ProgramRelayFBD.Macroes
{
    /// <summary>
    /// Класс, в котором сериализуется сборка элемента
    /// </summary>
    [Serializable]
    public sealed class TemplateStream : MemoryStream
    {
        /// <summary>
        /// Id последнего обновления
        /// </summary>
        [NonSerialized]
        private Guid idLastUpdating;

        /// <summary>
        /// Получить Id последнего обновления
        /// </summary>
        public Guid IdLastUpdating => idLastUpdating;

        /// <summary>
        /// Конструктор для создание потока с новой сборкой
        /// </summary>
        public TemplateStream() : base()
        {

        }


        /// <summary>
        /// Конструктор, создающий поток с данными для шаблона
        /// </summary>
        /// <param name="stream">Поток данных для шаблона</param>
        /// <param name="idLastUpdating">Id последнего обновления</param>
        public TemplateStream(Stream stream, Guid idLastUpdating) : base()
        {
            // The id lives only in memory; after deserialization it comes back as Guid.Empty.
            this.idLastUpdating = idLastUpdating;
            // Copies the whole source from its start whatever its current position; the source's
            // position is left at its old end and this stream's position ends after the copied
            // data.
            byte[] buff = new byte[stream.Length];
            stream.Position = 0;
            // A single Read call is assumed to fill the buffer; the return value is not checked.
            stream.Read(buff, 0, buff.Length);
            Write(buff, 0, buff.Length);
        }

        /// <summary>
        /// Конструктор, для загрузки потока из диска
        /// </summary>
        /// <param name="idLastUpdating">Id последнего обновления</param>
        public TemplateStream(Guid idLastUpdating) : base()
        {
            this.idLastUpdating = idLastUpdating;
        }
    }
}
