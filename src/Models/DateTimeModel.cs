/*
 * Holds a date-time value and a float correction, tracks whether either has changed, and turns
 * itself into a single RTC device parameter. The node container factory can be set only once,
 * either by a constructor or by the property setter. GetDeviceParameters rebuilds the list of
 * value converters each time it is enumerated. Snapshots carry only the date-time and the
 * correction.
 */
using System;
using System.Collections.Generic;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.Helper;
using AQteck.TransportLevel;
using ProgramRelayFBD.Factories;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;


namespace ProgramRelayFBD.Models
{
    /// <summary>
    /// The factory and converter list are not serialized, so after deserialization
    /// NodeContainerFactory must be assigned before CreateNodeContainer is called.
    /// </summary>
    [Serializable]
    public sealed class DateTimeModel : IModelInfo
    {
        /// <summary>
        /// Must stay equal to the name of the DateTime property below, because it is handed to
        /// DeviceDateTimeConverter.
        /// </summary>
        private const string PropertyDateTimeName = "DateTime";
        private DateTime _dateTime;
        private float _correction;
        private bool _checkSynchronize;
        private bool _isModified;
        [NonSerialized]
        private INodeContainerFactory _nodeContainerFactory;
        [NonSerialized]
        private List<ParameterValueBaseConverter> _parameterValueConverters;

        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                // Only a different value marks the model modified, whereas Correction marks it on
                // every assignment, even of the same value.
                if (_dateTime != value)
                {
                    _isModified = true;
                }
                _dateTime = value;
            }
        }

        public float Correction
        {
            get { return _correction; }
            set
            {
                _correction = value;
                _isModified = true;
            }
        }

        /// <summary>
        /// Был ли объект изменен
        /// </summary>
        public bool IsModified
        {
            get
            {
                return _isModified;
            }
            set
            {
                _isModified = value;
            }
        }

        public IModelInfo ParentModelInfo
        {
            get { return null; }
        }

        /// <summary>
        /// Конвертеры значений параметров
        /// </summary>
        public IEnumerable<ParameterValueBaseConverter> ParameterValueConverters
        {
            get { return _parameterValueConverters; }
        }

        public INodeContainerFactory NodeContainerFactory
        {
            get { return _nodeContainerFactory; }
            set
            {
                // Set-once: a second assignment throws InvalidOperationException, and null is
                // rejected with ArgumentNullException.
                if (_nodeContainerFactory != null)
                {
                    throw new InvalidOperationException();
                }
                _nodeContainerFactory = value ?? throw new ArgumentNullException("value");
            }
        }

        public DateTimeModel(Device device)
	    {
            // Default date for a new model. IsModified stays false because the field is written
            // directly.
            this._dateTime = new DateTime(2000, 1, 1);
            _nodeContainerFactory = new DeviceDateTimePresenterFactory(device);
	    }

        /// <summary>
        /// IsModified starts false and the converter list stays null until GetDeviceParameters
        /// runs. If nodeContainerFactory is null here, the setter can still assign it once.
        /// </summary>
        public DateTimeModel(DateTimeModelSnapshot snapshot, INodeContainerFactory nodeContainerFactory)
        {
            _dateTime = snapshot.DateTime;
            _correction = snapshot.Correction;
            this._nodeContainerFactory = nodeContainerFactory;
        }

        public DateTimeModelSnapshot CreateSnapshot()
        {
            return new DateTimeModelSnapshot(this._dateTime, this._correction);
        }

        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
            return _nodeContainerFactory.CreateNodeContainer(this, host);
        }

        /// <summary>
        /// Returns a new empty list on each call, since this model has no children.
        /// </summary>
        public IList<IModelInfo> GetModelChildren()
        {
            return new List<IModelInfo>();
        }

        /// <summary>
        /// Получить параметры для загрузки в прибор
        /// </summary>
        /// <param name="parameterFactory">Фабрика параметров</param>
        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            // The iterator body runs on enumeration, not on the call. ParameterValueConverters
            // stays null until the first enumeration, and each later one replaces its contents.
            if (this._parameterValueConverters == null)
            {
                this._parameterValueConverters = new List<ParameterValueBaseConverter>();
            }
            else
            {
                this._parameterValueConverters.Clear();
            }
            var parameter = parameterFactory.Create("RTC", typeof(TypeRealTime), -1, Resources.String638, true);
            // The converter binds this single RTC parameter to the DateTime property by name.
            this._parameterValueConverters.Add(new DeviceDateTimeConverter(parameter, this, DateTimeModel.PropertyDateTimeName));
            yield return parameter;
        }
    }
}
