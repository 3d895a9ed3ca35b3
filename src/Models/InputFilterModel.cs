using System;
using System.Collections.Generic;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.Factories;


namespace ProgramRelayFBD.Models
{
    /// <summary>
    /// Модель элемента "Фильтр"
    /// </summary>
    [Serializable]
    internal sealed class InputFilterModel : IModelInfo
    {
        /// <summary>
        /// Значение по умолчанию
        /// </summary>
        internal const string DefaultValueTime = "20";

        /// <summary>
        /// Значение фильтра, мс. (Max = 255 мс.)
        /// </summary>
        private string _valueTime = DefaultValueTime;

        /// <summary>
        /// Был ли объект изменен
        /// </summary>
        [NonSerialized]
        private bool _isModified;

        /// <summary>
        /// Значение фильтра, мс. (Max = 255 мс.)
        /// </summary>
        internal string ValueTime
        {
            // The value is kept as text. The range to 255 ms is noted in the comments, but this
            // code does not check it.
            get
            {
                return _valueTime;
            }

            // Every assignment marks the model as modified.
            set
            {
                _valueTime = value;
                IsModified = true;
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

        public INodeContainer CreateNodeContainer(IModuleHost host)
        {
            return EmptNodeContainerFactory.Instance.CreateNodeContainer(this, host);
        }

        public IList<IModelInfo> GetModelChildren()
        {
            return new IModelInfo[] { };
        }

        public IEnumerable<IParameter> GetDeviceParameters(IDeviceParameterFactory parameterFactory)
        {
            yield return DeviceParameter = GetFilterParameter();
        }

        /// <summary>
        /// Параметр, последним отданный для обмена с прибором (прочитанное значение)
        /// </summary>
        [field: NonSerialized]
        internal Parameter DeviceParameter { get; private set; }

        internal Parameter GetFilterParameter()
        {
            // Sent as a byte parameter, so the text must parse into the byte range, 0 to 255.
            return new Parameter("d.Cnt", typeof(byte)) { Value = this._valueTime };
        }
    }
}
