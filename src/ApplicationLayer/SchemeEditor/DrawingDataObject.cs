using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    /// <summary>
    /// Класс для помещения объекта в буфер обмена
    /// </summary>
    [Serializable]
    public class DrawingDataObject
    {
        #region Public Properties

        /// <summary>
        /// Идентификатор фрагмента документа в буфере обмена
        /// </summary>
        public Guid DocumentUniqueId { get; }

        /// <summary>
        /// Фрагмент документа в буфере обмена
        /// </summary>
        public string Document { get; }

        /// <summary>
        /// идентификаторы скопированных графических элементов
        /// </summary>
        public Guid[] ElementGuids { get; }

        /// <summary>
        /// идентификаторы переменных скопированных графических элементов
        /// </summary>
        public Guid[] VariableGuids { get; }

        /// <summary>
        /// Версия программы
        /// </summary>
        public string ApplicationVersion { get; }

        /// <summary>
        /// Гуиды графических элементов, которые связаны парами на входы/выходы скопированных элементов
        /// </summary>
        public Guid[] ConnectedElementsGuidsKeys { get; }

        /// <summary>
        /// Гуиды графических элементов, которые связаны парами на входы/выходы скопированных элементов
        /// </summary>
        public Guid[] ConnectedElementsGuidsValues { get; }

        #endregion

        #region Constructors And Destructors

        /// <summary>
        /// Each sequence is copied into an array once, so a lazy query is not enumerated again
        /// later. A null sequence throws.
        /// </summary>
        public DrawingDataObject(string document, IEnumerable<Guid> elementGuids, IEnumerable<Guid> variableGuids, 
            string applicationVersion, Guid documentUniqueId, IEnumerable<Guid> connectedElementsGuidsKeys, 
            IEnumerable<Guid> connectedElementsGuidsValues)
        {
            Document = document;
            ElementGuids = elementGuids.ToArray();
            VariableGuids = variableGuids.ToArray();
            ApplicationVersion = applicationVersion;
            DocumentUniqueId = documentUniqueId;
            ConnectedElementsGuidsKeys = connectedElementsGuidsKeys.ToArray();
            ConnectedElementsGuidsValues = connectedElementsGuidsValues.ToArray();
        }

        #endregion
    }
}
