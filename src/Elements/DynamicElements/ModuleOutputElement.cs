/*
 * Represents one output of an extension module as a diagram block, built either from a module's
 * output description or from a saved snapshot. The description path reads the module's
 * ExportMetadata attributes for the module and company names and asks the module for a properties
 * model. The snapshot path deserializes that model, sets a placeholder device model, and raises a
 * domain event naming the extension module. During compilation the block stores the top stack
 * value in the module's real variable and builds a constant carrying that variable's id. Port type
 * changes made through the base SetPortType flow into the variable info.
 */
#region Using

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Owen.Compiling;
using Owen.Compiling.Export;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.ExtensionModules;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

#endregion

namespace ProgramRelayFBD.Elements.DynamicElements
{
	/// <summary>
	/// Элемент, представляющий выход модуля.
	/// </summary>
	[Serializable]
	internal sealed class ModuleOutputElement : BaseOutputDynamicElement, IConfigurationParameters
	{
		#region Fields

		private readonly int _indexOutput;
		private readonly IDynamicElementProperties _elementProperties;
		private readonly string _moduleName;
		private readonly string _company;
		private readonly string _company_old;
		private readonly IDeviceModuleModelInfo _deviceModuleModel;
		/// <summary>
		/// Excluded from binary serialization; the snapshot constructor rebuilds it from
		/// VariableInfoSnapshot and CreateSnapshot writes it back.
		/// </summary>
		[NonSerialized] private ModuleOutputVariableInfo _variableInfo;

		#endregion
		#region Properties

		/// <summary>
		/// Модель модуля расширения.
		/// </summary>
		internal IDeviceModuleModelInfo DeviceModuleModel => _deviceModuleModel;

		#endregion
		#region Constructors

		public ModuleOutputElement()
		{ }

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="title">Заголовок.</param>
		/// <param name="outputDescription">Описание выхода.</param>
		/// <param name="moduleInfo">Доступ к содержимому модуля.</param>
		/// <param name="director">Директор построителя.</param>
		/// <param name="pointTopLeft">Координаты левого верхнего угла.</param>
		/// <param name="deviceModuleModel">Модель модуля расширения.</param>
		public ModuleOutputElement(
			string title,
			IInputOutputDescription outputDescription,
			IInputOutputModule moduleInfo,
			ElementBaseDirector director,
			NPointF pointTopLeft,
			IDeviceModuleModelInfo deviceModuleModel
			)
			: base(title, director, pointTopLeft, false, FB.OutputModule)
		{
			// The module must also act as a model factory; otherwise ArgumentNullException is
			// thrown even though moduleInfo itself is not null.
			var modelFactory = moduleInfo as IInOutModelFactory;
			if (modelFactory == null)
				throw new ArgumentNullException(nameof(moduleInfo), Resources.ModelFactoryNotImplementation);

			// Must be assigned before CreateVariableInfo below, which passes _deviceModuleModel
			// into the variable info.
			_deviceModuleModel = deviceModuleModel;

			_indexOutput = outputDescription.VariableIndex;
			// Multi-line titles become one-line variable names, e.g. "Out" followed by a newline
			// and "1" becomes "Out 1".
			_variableInfo = CreateVariableInfo(_indexOutput, title.Replace(Environment.NewLine, " "), outputDescription.PinType);
			_elementProperties = moduleInfo.CreateElementProperties(this, modelFactory.CreateModel(outputDescription));

			descriptor = $"{Resources.String64}{title} {_deviceModuleModel.Name}";
			// Execution order follows the output index shifted by one, so output index 0 gets
			// order 1.
			orderExecution = _indexOutput + 1;
			UsedBitMask = InOutDescriptionAsBitMaskSpecification.Instance.IsSatisfied(outputDescription);

			// Names are read from ExportMetadata attributes on the module's type whose Name equals
			// the ModuleName or Company property name; First throws InvalidOperationException if
			// either attribute is absent.
			var attributes = moduleInfo.GetType().GetCustomAttributes(typeof(ExportMetadataAttribute)).Cast<ExportMetadataAttribute>().ToList();
			string moduleNameProperty = ((Expression<Func<string>>)(() => ModuleName)).GetPropertyName();
			ExportMetadataAttribute exportMetadata = attributes.First(item => string.Equals(item.Name, moduleNameProperty, StringComparison.InvariantCulture));
			_moduleName = exportMetadata.Value.ToString();
			string companyProperty = ((Expression<Func<string>>)(() => Company)).GetPropertyName();
			exportMetadata = attributes.First(item => string.Equals(item.Name, companyProperty, StringComparison.InvariantCulture));
			_company = exportMetadata.Value.ToString();
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="snapshot">Снимок элемента.</param>
		/// <param name="moduleInfo">Доступ к содержимому модуля.</param>
		/// <param name="buildDirector">Директор построителя.</param>
		private ModuleOutputElement(DomainLayer.SchemeModels.Elements.DynamicElements.ModuleOutputElementSnapshot snapshot, IInputOutputModule moduleInfo, ElementBaseDirector buildDirector)
			: base(snapshot.ElementSnapshot, buildDirector)
		{
			_indexOutput = snapshot.OutputVariableIndex;
			_variableInfo = new ModuleOutputVariableInfo(snapshot.VariableInfoSnapshot);
			_moduleName = snapshot.ModuleName;
			_company = snapshot.Company;
			// Throws when the module does not implement IModelDeserializable or its Deserialize
			// returns null.
			var modelInfo = (moduleInfo as IModelDeserializable<IModelInfo>)?.Deserialize(snapshot.ModelSerializedData);
			if (modelInfo == null) throw new NotImplementInterfaceException<IModelDeserializable<IModelInfo>>();
			_elementProperties = moduleInfo.CreateElementProperties(this, modelInfo);

			// Скорость важне, чем правильность, выполняем пока без параметров
			_deviceModuleModel = NotResolvedDeviceModuleModel.Instance;
			// The event carries the snapshot's extension module UId, this element and a handle to
			// the _deviceModuleModel field that currently holds the placeholder set above.
			DomainEvents.Raise(new ReferenceToExtensionModuleDiscoveredEvent(snapshot.ExtensionModuleUId, this, typeof(ModuleOutputElement).GetFieldHandle(nameof(_deviceModuleModel))));
		}

		internal static ModuleOutputElement FromSnapshot(DomainLayer.SchemeModels.Elements.DynamicElements.ModuleOutputElementSnapshot snapshot, IInputOutputModule moduleInfo)
		{
			// Single requires exactly one input port in the snapshot, and that port's line type
			// selects the director's variable type.
			VariableType variableType = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Input).TypeLine;
			var inputOutputDirector = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, ElementBlock.FontSize, variableType, null);
			var element = new ModuleOutputElement(snapshot, moduleInfo, inputOutputDirector);
			// Runs after construction so the base element state is restored from the same
			// ElementSnapshot the constructor used.
			element.InitializeBySnapshot(snapshot.ElementSnapshot);
			return element;
		}

		#endregion
		#region Public methods

		/// <summary>
		/// Метод создает снимок состояния объекта.
		/// </summary>
		/// <returns>Снимок состояния объекта.</returns>
		public DomainLayer.SchemeModels.Elements.DynamicElements.ModuleOutputElementSnapshot CreateSnapshot()
		{
			// Throws InvalidOperationException if the properties model is not IModelSerializable
			// or serializes to null; the snapshot records the UniqueId of whatever device model
			// the element holds at that moment.
			string serialize = (_elementProperties as IModelSerializable)?.Serialize();
			if (serialize == null) throw new InvalidOperationException();
			return new DomainLayer.SchemeModels.Elements.DynamicElements.ModuleOutputElementSnapshot(
				CreateElementSnapshot(), _indexOutput, _moduleName, _company, _deviceModuleModel.UniqueId, serialize, orderExecution, UsedBitMask, _variableInfo.CreateSnapshot());
		}

		#endregion
		#region Private Methods

		/// <summary>
		/// Метод создает информацию о переменной, связанной с текущим элементом.
		/// </summary>
		/// <param name="outputVariableIndex">Индекс выхода.</param>
		/// <param name="nameVariable">Имя переменной.</param>
		/// <param name="variableType">Тип переменной.</param>
		/// <returns>Информация о переменной.</returns>
		private ModuleOutputVariableInfo CreateVariableInfo(int outputVariableIndex, string nameVariable, VariableType variableType)
		{
			// A pin type of -1 is treated as Discrete; any other type passes through unchanged.
			var type = variableType == (VariableType)(-1) ? VariableType.Discrete : variableType;
			return new ModuleOutputVariableInfo(type, _deviceModuleModel, outputVariableIndex) { NameVariable = nameVariable };
		}

		#endregion
		#region Overrides of ElementState

		/// <summary>
		/// Возвращает элементы контекстного меню элемента.
		/// </summary>
		/// <param name="view">Вид, объекта из которого осуществляется вызов контекстного меню.</param>
		/// <param name="contextMenuCommandFactory">Фабрика команд контекстного меню.</param>
		/// <returns>Элементы контекстного меню элемента.</returns>
		/// <inheritdoc />
		public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
		{
			// Yields nothing, so this block contributes no context menu commands.
			yield break;
		}

		/// <summary>
		/// Возвращает текст всплывающей подсказки.
		/// </summary>
		/// <returns>Текст всплывающей подсказки.</returns>
		protected override string GetToolTipContent()
		{
			// The tooltip is the HTML form of the properties model's comment.
			return _elementProperties.Comment.ToHtml();
		}

		internal override object GetProperties()
		{
			return _elementProperties;
		}

		#endregion
		#region Overrides of BaseOutputElement

		/// <summary>
		/// Построить элемент в программе.
		/// </summary>
		/// <param name="program">Представляемая программа.</param>
		/// <param name="compiler">Компилятор.</param>
		/// <param name="context">Контекст компиляции.</param>
		protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
		{
			// Takes the top stack cell, stores its value as the real variable's simulation value,
			// then builds a constant element of this block's type carrying the variable id.
			StackCell stackCell = program.Stack.Pop();
			BaseVariable realVariable = _variableInfo.GetRealVariable(program);
			realVariable.SetSimulationValue(stackCell.Value);
			ConstantElement<int>.Create(typeFB, realVariable.Id).Build(program, compiler, context);
		}

		#endregion
		#region IDeviceElement

		/// <summary>
		/// This block exposes no configuration parameters, and its parameter validation below does
		/// nothing.
		/// </summary>
		public IEnumerable<IParameter> GetConfigurationParameters()
		{
			yield break;
		}

		public IEnumerable<Parameter> GetConfigurationParameters(IDeviceParameterFactory parameterFactory)
		{
			yield break;
		}

		public void ValidateParameters(IDeviceCommunication deviceCommunication)
		{ }

		#endregion
		#region IDynamicElement

		public override string ModuleName => _moduleName;
		public override string Company => _company;

		/// <summary>
		/// Обработка события изменения заголовка элемента.
		/// </summary>
		protected override void OnTitleChanged()
		{
			base.OnTitleChanged();

			// Rebuilds the descriptor in the same format the description constructor uses, after
			// the base title handling.
			descriptor = $"{Resources.String64}{title} {_deviceModuleModel.Name}";
		}

		public override IDynamicElementProperties Properties => _elementProperties;
		public override int Index => _indexOutput;
		public override string Company_old => _company_old;

		public override IEnumerable<IVariableDescriptor> GetVariableDescriptors()
		{
			// Yields exactly one variable descriptor: the output's variable info.
			yield return _variableInfo;
		}

		protected override void OnPortTypeChanged(int portId, VariableType variableType)
		{
			// Called by the base SetPortType after the port line types change, keeping the
			// variable's type in step with the port.
			_variableInfo.TypeVariable = variableType;
		}

		#endregion
	}
}
