/*
 * Upgrades network data elements saved at element version 0 that have no bound variable. Handle
 * only accepts version 0. RestoreFromVersionAs0 builds an RS-485 variable from the single master
 * device option and computes its register from the storage start address plus the element's
 * address index. It settles the element's title, links the element as reader or writer, adds the
 * variable to the scheme's variable table and finally binds the element to the new variable's id.
 * Any other version throws NotSupportedException.
 */
using System;
using System.Linq;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.Filters;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
	/// <summary>
	/// Обработчик события обнаружения старых цепей приема данных.
	/// </summary>
	public sealed class OldElementNetReadingDiscoveredEventHandler : IDomainEventHandler<OldElementNetReadingDiscoveredEvent>
	{
		/// <summary>
		/// Passed to the variable-table controller that registers the new variable.
		/// </summary>
		private readonly IProjectSettingsModelRepository _projectSettingsModelRepo;

		/// <summary>
		/// Инициализирует класс.
		/// </summary>
		/// <param name="projectSettingsModelRepo">Агрегат информации о проекте.</param>
		public OldElementNetReadingDiscoveredEventHandler(IProjectSettingsModelRepository projectSettingsModelRepo)
		{
			_projectSettingsModelRepo = projectSettingsModelRepo ?? throw new ArgumentNullException(nameof(projectSettingsModelRepo));
		}

		/// <summary>
		/// Обрабатывает событие.
		/// </summary>
		/// <param name="event">Событие.</param>
		public void Handle(OldElementNetReadingDiscoveredEvent @event)
		{
			// Version 0 is the only supported legacy layout.
			if (@event.ElementVersion == 0)
			{
				RestoreFromVersionAs0(@event.Element);
				return;
			}

			throw new NotSupportedException();
		}

		private void RestoreFromVersionAs0(Element element)
		{
			// The element's property must be a PropertyElementNet, otherwise the cast throws.
			var propertyNetReading = (ElementNetReading.PropertyElementNet)element.Property;
			// Создаем RS-485 переменную, только если в этом элементе нет привязки переменной.
			if (propertyNetReading.VariableDescriptor != EmptyVariableInfo.Instance)
				return;

			// The presenter and the Modbus address table come from the application's main form.
			FormPresenter presenter = Program.MainForm.Presenter;
			var drawingDocument = (DrawingDocument)element.Drawing;

			// Exactly one master RS-485 option must exist; none or several make Single throw.
			IRs485DeviceInfo options = presenter.GetDeviceOptions<IRs485DeviceInfo>().Single(item => item.Mode == Rs485Mode.Master);
			AddressOutside addrUm = propertyNetReading.AddressFromOutside;
			// Reading elements use the UserVariable storage and every other type uses
			// UserVariableIO; the table entry is looked up by the element's address index.
			StorageType storageTypeUm = element.TypeFB == FB.ElementNetReading ? StorageType.UserVariable : StorageType.UserVariableIO;
			AddressOutside description = Program.MainForm.TableAddressModbus[storageTypeUm][addrUm.Index];
			// The element must have a first port; its line type decides the variable type.
			var portConnection = (PortConnection)element.Ports?.GetChildAt(0) ?? throw new InvalidOperationException();
			VariableType variableType = portConnection.TypeLine;
			IRs485VariableInfo rs485VariableInfo = options.CreateVariableModel(variableType);

			// Для записи адреса в описание переменной обязательно высчитывание стартового адреса из описания устройства.
			int startingRegister = GetStartingRegister(element);
			// A storage starting at 512 and index 3 give register 515.
			rs485VariableInfo.Register = (uint)(startingRegister + addrUm.Index);

			// Ставим новое имя переменной
			NNodeList children = element.Primitives.Children(new NInstanceOfTypeFilter(typeof(NTextPrimitive)));
			// Exactly one text primitive must hold the element's name.
			if (children.Count != 1)
			{
				throw new InvalidOperationException(Resources.String586);
			}

			var primitive = (NTextPrimitive)children[0];
			string primitiveText = primitive.Text;
			// An empty name becomes the default name plus the 1-based index, so index 0 gets
			// suffix 1.
			if (string.IsNullOrEmpty(primitiveText))
			{
				primitiveText = Owen.ExternalInterfaces.Properties.Resources.VariableDefaultName + (addrUm.Index + 1);
				primitive.Text = primitiveText;
			}
			// The final title is applied as a domain event, whether it was kept or just generated.
			element.ApplyEvent(new ElementTitleChangedEvent(element.UniqueId, primitiveText));

			// The address register text from the table is parsed as hexadecimal, so "1A" gives 26.
			var variableModel = new NetworkVariableInfo(rs485VariableInfo, drawingDocument.UniqueId)
			{
				NameVariable = primitiveText,
				Comment = description.Description,
				AddressRegister = Convert.ToUInt32(description.AddressRegister, 16)
			};
			// Reading elements are added as readers; any other element becomes the variable's
			// writer. Both are keyed by the VariableDescriptor property name.
			if (element.TypeFB == FB.ElementNetReading)
			{
				variableModel.AddReadingElement(element, nameof(propertyNetReading.VariableDescriptor));
			}
			else
			{
				variableModel.SetWritingElement(element, nameof(propertyNetReading.VariableDescriptor));
			}

			// Добавляем переменную внутрь схемы
			var documentVariables = new ApplicationLayer.VariablesTable.DocumentVariablesController(drawingDocument.ManagerInfoVariables, _projectSettingsModelRepo);
			documentVariables.AddVariableModelFromDescriptor(variableModel);

			// Привязываем в элементе переменную
			propertyNetReading.SetVariableId(variableModel.UniqueId);
		}

		/// <summary>
		/// Chooses storage by runtime type (ElementNetWriting gives UserVariableIO) and takes the
		/// first Modbus value's address as a decimal number. A missing storage or an empty value
		/// list throws.
		/// </summary>
		private static int GetStartingRegister(Element element)
		{
			var drawingDocument = (DrawingDocument)element.Drawing;
			StorageType storageTypeUm = element.GetType() == typeof(ElementNetWriting) ? StorageType.UserVariableIO : StorageType.UserVariable;
			string startRegisterModbusForUser = drawingDocument.DeviceDescription.Architecture
				.StorageDescriptions.Find(item => item.StorageType == storageTypeUm)
				.modbusValues[0].AddressRegister;
			int startingRegister = int.Parse(startRegisterModbusForUser);
			return startingRegister;
		}
	}
}
