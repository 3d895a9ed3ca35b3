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
	/// Предоставляет базовую реализация входного динамического элемента.
	/// </summary>
	[Serializable]
	public abstract class BaseInputDynamicElement : BaseElementInput, IDynamicElement, IExportMetadata, IDeviceDescriptor
	{
		#region Fields

		/// <summary>
		/// This field is optional so streams saved before it existed still deserialize and leave it
		/// null; null means no bit-mask decision was made.
		/// </summary>
		[OptionalField(VersionAdded = 1)] private bool? _usedBitMask;

		#endregion
		#region Constructors

		/// <summary>
		/// Конструктор.
		/// </summary>
		protected BaseInputDynamicElement()
		{ }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="title">Заголовок.</param>
		/// <param name="buildDirector">Директор построителя.</param>
		/// <param name="pointTopLeft">Координаты левого верхнего угла.</param>
		/// <param name="isInvertOutput">Признак инвертирования выхода.</param>
		/// <param name="type">Тип элемента.</param>
		protected BaseInputDynamicElement(string title, ElementBaseDirector buildDirector, NPointF pointTopLeft, bool isInvertOutput, FB type)
			: base(title, buildDirector, pointTopLeft, isInvertOutput, type)
		{ }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="buildDirector">Директор построителя.</param>
		/// <param name="pointTopLeft">Координаты левого верхнего угла.</param>
		/// <param name="type">Тип элемента.</param>
		protected BaseInputDynamicElement(ElementBaseDirector buildDirector, NPointF pointTopLeft, FB type)
			: base(pointTopLeft, buildDirector, type)
		{ }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="snapshot">Снимок элемента.</param>
		/// <param name="buildDirector">Директор построителя.</param>
		protected BaseInputDynamicElement(DomainLayer.SchemeModels.Elements.ElementSnapshot snapshot, ElementBaseDirector buildDirector)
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
			// The serializer calls this private hook; subclasses extend deserialization through
			// the virtual overload.
			OnDeserialized();
		}

		/// <summary>
		/// Обработка события десериализации объекта.
		/// </summary>
		protected virtual void OnDeserialized()
		{ }

		#endregion
		#region Public methods

		/// <summary>
		/// Установить тип порта.
		/// </summary>
		/// <param name="newType">Новый тип.</param>
		/// <param name="portId">Id порта.</param>
		public void SetPortType(VariableType newType, int portId = -1)
		{
			// A negative port id means every connection port; a non-negative id means only that
			// one port.
			IEnumerable<PortConnection> ports = portId >= 0
				? new[] { (PortConnection)Ports.GetChildFromId(portId) }
				: Ports.Nodes.OfType<PortConnection>();
			// A null from a failed id lookup is filtered out, so an unknown id ends up as an empty
			// list.
			List<PortConnection> portList = ports.Where(item => item != null).ToList();
			// An empty list is reported as a bad argument that names the requested port id.
			if (portList.Count == 0) throw new ArgumentException(string.Format(Resources.PortNotFound, portId), nameof(portId));
			// All ports are checked before any change, so either every port gets the new type or
			// none does.
			if (!portList.IsAvailable()) throw new InvalidOperationException(Resources.String198);

			foreach (PortConnection port in portList)
				port.TypeLine = newType;

			// Subclasses are told the id as passed, so -1 stands for "all ports".
			OnPortTypeChanged(portId, newType);

			// Drawing can be null when the element is not placed on a drawing; the views are then
			// not refreshed.
			Drawing?.SmartRefreshAllViews();
		}

		/// <summary>
		/// Обработка события изменения типа переменной элемента.
		/// </summary>
		public void OnPropertyTypeValueChanged(object sender, string propertyName, object oldValue)
		{
			// The change is only recorded for undo when a history manager exists and is recording.
			if (Drawing.GetServiceOfType(typeof(HistoryManager)) is HistoryManager historyManager && historyManager.Recorded)
				historyManager.Record(new PropertyChangedAction(sender, new StateProperty(propertyName, oldValue)));
			// The drawing is marked modified even when the change is not recorded for undo.
			Drawing.IsModified = true;
		}

		#region Feature: Возможности элемента для использования его в текущей конфигурации графической схемы

		/// <summary>
		/// Возвращает описание устройства.
		/// </summary>
		/// <returns>Описатель устройства.</returns>
		public DeviceDescription GetDeviceDescription()
		{
			var drawingDocument = Drawing as DrawingDocument;
			// The device description is available only from a DrawingDocument; any other drawing
			// type throws.
			if (drawingDocument == null) throw new InvalidOperationException(nameof(GetDeviceDescription));

			return drawingDocument.DeviceDescription;
		}

		#endregion

		#endregion
		#region Public properties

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
		#region Private, Protected Methods

		/// <summary>
		/// Обработка события изменения типа входа.
		/// </summary>
		/// <param name="portId">Идентификатор порта входа, тип которого изменили.</param>
		/// <param name="variableType">Новый тип входа.</param>
		protected virtual void OnPortTypeChanged(int portId, VariableType variableType)
		{ }

		protected bool DefineBitMaskByVariableType(VariableType variableType)
		{
			// Only discrete variables use a bit mask.
			return variableType == VariableType.Discrete;
		}

		#endregion
		#region IDynamicElement

		/// <summary>
		/// This explicit implementation exposes the diagram's port collection through the
		/// interface.
		/// </summary>
		NPortCollection IDynamicElement.Ports
		{
			get { return Ports; }
		}

		#endregion
	}
}
