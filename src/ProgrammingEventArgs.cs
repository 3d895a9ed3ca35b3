using System;
using System.IO;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Аргументы события загрузки библиотеки
    /// </summary>
    public class LibraryEventArgs : EventArgs
    {
        #region Data

        /// <summary>
        /// Документ среды FBD
        /// </summary>
        DrawingDocument document;

        #endregion

        #region Properties

        /// <summary>
        /// Возвращает загруженный документ
        /// </summary>
        public DrawingDocument Drawing => document;

        #endregion

        #region Initializing

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="doc">Загруженный документ</param>
        public LibraryEventArgs (DrawingDocument doc)
        {
            document = doc;
        }

        #endregion
    }

    /// <summary>
    /// Аргументы события симуляции
    /// </summary>  
    public class SimulationEventArgs : EventArgs
    {
        /// <summary>
        /// Kept as the building element handed to the simulation; exposed only inside this assembly
        /// through Element.
        /// </summary>
        private Owen.Compiling.IBuildingElement element;
        internal Owen.Compiling.IBuildingElement Element => element;

        public SimulationEventArgs(Owen.Compiling.IBuildingElement element)
        {
            this.element = element;
        }
    }

    /// <summary>
    /// Аргументы события прикрепления какого-либо объекта
    /// </summary>
    public class ObjectEventArgs : EventArgs
    {
        /// <summary>
        /// Tag is settable after construction, so a handler may replace the attached object; the
        /// parameterless constructor leaves it null.
        /// </summary>
        private Object obj;
        public Object Tag { get => obj; set => obj = value; }
        public ObjectEventArgs ()
        {
        }

        public ObjectEventArgs (Object tag)
        {
            obj = tag;
        }
    }

    /// <summary>
    /// Класс для передачи аргументов для события программирования устройства
    /// </summary>
    public class ProgrammingDeviceEventArgs : EventArgs
    {
        #region Restricted members

        /// <summary>
        /// Stream, view and device description are fixed at construction; only Result is meant to
        /// be written by handlers.
        /// </summary>
        readonly Stream stream;

        readonly IProgrammingView form;

        readonly DeviceDescription deviceDescription;

        /// <summary>
        /// Defaults to false, so programming counts as failed unless a handler sets Result to true.
        /// </summary>
        bool result;

        #endregion

        #region Public properties

        /// <summary>
        /// Признак результата программирования. Если true - программирование успешно, false - произошел сбой
        /// </summary>
        public bool Result { get => result; set => result = value; }

        public Stream Stream => stream;

        public IProgrammingView Form => form;

        public DeviceDescription DeviceDescription => deviceDescription;

        #endregion

        #region Public constructors

        public ProgrammingDeviceEventArgs (Stream stream, IProgrammingView form, DeviceDescription deviceDescription)
        {
            this.stream = stream;
            this.form = form;
            this.deviceDescription = deviceDescription;
        }

        #endregion
    }

    /// <summary>
    /// Класс для передачи значимого события
    /// </summary>
    public class CancelableEventArgs : EventArgs
    {
        #region Restricted members

        /// <summary>
        /// Cancel and Handled are independent flags: a handler can mark the event handled without
        /// cancelling the new value.
        /// </summary>
        private bool _cancel;

        private readonly object _value;

        #endregion

        #region Public properties

        /// <summary>
        /// Признак обработки события
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Ссылка на объект, новое значение присвоенное при событии
        /// </summary>
        public object NewValue => _value;

        /// <summary>
        /// Raisers read this after the event to decide whether NewValue should be applied.
        /// </summary>
        public bool Cancel { get => _cancel; set => _cancel = value; }

        #endregion

        #region Public constructors

        public CancelableEventArgs (object newValue)
        {
            _value = newValue;
        }

        #endregion
    }
    /// <summary>
    /// Класс для передачи значимого события
    /// </summary>
    public class CancelableEventArgs<T> : EventArgs
    {
        #region Restricted members

        /// <summary>
        /// Generic twin of the object-based class; keeps NewValue typed so handlers need no cast.
        /// </summary>
        private bool _cancel;

        private readonly T _value;

        #endregion

        #region Public properties

        /// <summary>
        /// Признак обработки события
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Ссылка на объект, новое значение присвоенное при событии
        /// </summary>
        public T NewValue => _value;

        public bool Cancel { get => _cancel; set => _cancel = value; }

        #endregion

        #region Public constructors

        public CancelableEventArgs (T newValue)
        {
            _value = newValue;
        }

        #endregion
    }
}
