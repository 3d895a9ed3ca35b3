#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.History;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;

#endregion

namespace ProgramRelayFBD.Elements.DynamicElements
{
	/// <summary>
	/// Предоставляет базовую реализация выходного динамического элемента.
	/// </summary>
	[Serializable]
	internal abstract class BaseOutputDynamicElement : BaseElementOutput, IDynamicElement, IExportMetadata
	{
		#region Fields

		/// <summary>
		/// This field is optional so older saved streams still load, leaving it null.
		/// </summary>
		[OptionalField(VersionAdded = 1)] private bool? _usedBitMask;

		#endregion
		#region Constructors

		/// <summary>
		/// Конструктор.
		/// </summary>
		protected BaseOutputDynamicElement()
		{ }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="title">Заголовок.</param>
		/// <param name="buildDirector">Директор построителя.</param>
		/// <param name="pointTopLeft">Координаты левого верхнего угла.</param>
		/// <param name="isInvertOutput">Признак инвертирования выхода.</param>
		/// <param name="type">Тип элемента.</param>
		protected BaseOutputDynamicElement(string title, ElementBaseDirector buildDirector, NPointF pointTopLeft, bool isInvertOutput, FB type)
			: base(title, buildDirector, pointTopLeft, isInvertOutput, type)
		{ }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="buildDirector">Директор построителя.</param>
		/// <param name="pointTopLeft">Координаты левого верхнего угла.</param>
		/// <param name="isInvertOutput">Признак инвертирования выхода.</param>
		/// <param name="type">Тип элемента.</param>
		protected BaseOutputDynamicElement(ElementBaseDirector buildDirector, NPointF pointTopLeft, bool isInvertOutput, FB type)
			: base(pointTopLeft, buildDirector, isInvertOutput, type)
		{ }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="snapshot">Снимок элемента.</param>
		/// <param name="buildDirector">Директор построителя.</param>
		protected BaseOutputDynamicElement(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot, ElementBaseDirector buildDirector)
			: base(snapshot, buildDirector)
		{ }

		#endregion
		#region Events handling

		/// <summary>
		/// Обработка события десериализации объекта.
		/// </summary>
		/// <param name="sc">Контекст сериализации.</param>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext sc)
		{
			// The serializer calls this private hook and forwards to the virtual overload for
			// subclasses.
			OnDeserialized();
		}

		/// <summary>
		/// Обработка события десериализации объекта.
		/// </summary>
		[Obsolete]
		protected virtual void OnDeserialized()
		{ }

		#endregion
		#region Public methods

		/// <summary>
		/// Метод устанавливает тип порта.
		/// </summary>
		/// <param name="newType">Новый тип.</param>
		/// <param name="portId">Id порта.</param>
		/// <exception cref="InvalidOperationException"></exception>
		public void SetPortType(VariableType newType, int portId)
		{
			// A negative port id means every connection port; a non-negative id means only that
			// one port.
			IEnumerable<PortConnection> ports = portId >= 0
				? new[] {(PortConnection)Ports.GetChildFromId(portId)}
				: Ports.Nodes.OfType<PortConnection>();
			// Ids that do not resolve become nulls and are dropped, so an unknown id gives an
			// empty list.
			List<PortConnection> portList = ports.Where(item => item != null).ToList();
			// Unlike the input element, a missing port is reported here as
			// InvalidOperationException.
			if (portList.Count == 0) throw new InvalidOperationException(string.Format(Resources.PortNotFound, portId));
			// Availability is checked for the whole list before any port type changes.
			if (!portList.IsAvailable()) throw new InvalidOperationException(Resources.String198);

			foreach (PortConnection port in portList)
				port.TypeLine = newType;

			// Subclasses are told the id as passed, so -1 stands for "all ports".
			OnPortTypeChanged(portId, newType);

			Drawing?.SmartRefreshAllViews();
		}

		/// <summary>
		/// Обработка события изменения типа переменной элемента.
		/// </summary>
		public void OnPropertyTypeValueChanged(object sender, string propertyName, object oldValue)
		{
			var historyManager = Drawing.GetServiceOfType(typeof(HistoryManager)) as HistoryManager;
			// Unlike the input element, this handler does not set the drawing's modified flag.
			if (historyManager != null && historyManager.Recorded)
				historyManager.Record(new PropertyChangedAction(sender, new StateProperty(propertyName, oldValue)));
		}

		#endregion
		#region Private Protected Methods

		/// <summary>
		/// Обработка события изменения типа выхода.
		/// </summary>
		/// <param name="portId">Идентификатор порта выхода, тип которого изменили.</param>
		/// <param name="variableType">Новый тип выхода.</param>
		protected virtual void OnPortTypeChanged(int portId, VariableType variableType)
		{ }

		/// <summary>
		/// Определить необходимость проставлять битовую маску по типу переменной выхода.
		/// </summary>
		/// <param name="variableType">Тип переменной выхода.</param>
		/// <returns>True - да, false - нет.</returns>
		protected bool DefineBitMaskByVariableType(VariableType variableType) { return variableType == VariableType.Discrete; }
		#endregion
		#region Public properties

		/// <summary>
		/// These values are supplied by the concrete module element.
		/// </summary>
		public abstract IDynamicElementProperties Properties { get; }
		public abstract int Index { get; }
		public abstract string ModuleName { get; }
		public abstract string Company { get; }
		public abstract string Company_old { get; }

		/// <summary>
		/// Subclasses set this from the port type or the pin description; null after loading means
		/// it was never set.
		/// </summary>
		public bool? UsedBitMask
		{
			get { return _usedBitMask; }
			protected set { _usedBitMask = value; }
		}

		#endregion
		#region IDynamicElement

		/// <summary>
		/// This explicit implementation exposes the diagram's port collection through the
		/// interface.
		/// </summary>
		NPortCollection IDynamicElement.Ports => Ports;

		#endregion
	}
}
