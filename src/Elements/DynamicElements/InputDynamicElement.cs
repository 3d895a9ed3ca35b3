/*
 * Places an input variable from an external I/O module into an FBD scheme as a block. It is built
 * either from a module's input description, reading module name and company from the module's
 * export metadata, or from a saved snapshot with a deserialized model. The module creates a
 * properties object holding parameter models. SetupModel subscribes to those models, so parameter
 * edits surface as property changes and a variable-type parameter can retype the ports. At compile
 * time it pushes the input variable, may emit demultiplexing code, and emits code that pulls the
 * input value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.General.Extensins;
using Owen.ProgrammableRelay;
using Owen.Compiling;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.Elements.DynamicElements
{
	/// <summary>
	/// Represents a UDM element, which play the role of input.
	/// </summary>
	[Serializable]
	internal sealed class InputDynamicElement : BaseInputDynamicElement, IConfigurationParameters
	{
		public override IDynamicElementProperties Properties
		{
			get { return _elementProperties; }
		}

		public override int Index
		{
			get { return _inputVariableIndex; }
		}

		/// <summary>
		/// Not serialized. It is rebuilt in each constructor and in OnDeserialized from the index,
		/// the title and the current variable type.
		/// </summary>
		[NonSerialized]
		private InputVariableInfo _variableInfo;

		private readonly int _inputVariableIndex;

		private readonly IDynamicElementProperties _elementProperties;

		private readonly string _moduleName;

		private readonly string _company;

		private readonly string _company_old;

		/// <summary>
		/// Null when the description had no VariableTypeExtension, in which case SetupModel adds no
		/// type-change handler.
		/// </summary>
		[OptionalField(VersionAdded = 1)]
		private readonly VariableTypeExtension _variableTypeExtension;

		public InputDynamicElement()
		{
		}

		public InputDynamicElement(
			IInputOutputDescription inputDescription,
			IInputOutputModule moduleInfo,
			ElementBaseDirector director,
			NPointF pointTopLeft)
			: base(inputDescription.Title, director, pointTopLeft, false, FB.SB)
		{
			// moduleInfo must also implement IInOutModelFactory, otherwise an
			// ArgumentNullException is thrown.
			var modelFactory = moduleInfo as Owen.ExternalInterfaces.Interfaces.IInOutModelFactory;
			if (modelFactory == null)
			{
				throw new ArgumentNullException("moduleInfo", ProgramRelayFBD.Properties.Resources.ModelFactoryNotImplementation);
			}

			UsedBitMask = InOutDescriptionAsBitMaskSpecification.Instance.IsSatisfied(inputDescription);
			_inputVariableIndex = inputDescription.VariableIndex;
			_variableInfo = new InputVariableInfo(_inputVariableIndex)
			{
				NameVariable = title,
				TypeVariable = inputDescription.PinType
			};

			_elementProperties = moduleInfo.CreateElementProperties(this, modelFactory.CreateModel(inputDescription));

			descriptor = ProgramRelayFBD.Properties.Resources.String63 + title;

			var exportAttributes = moduleInfo.GetType()
				.GetCustomAttributes(typeof (ExportMetadataAttribute), true)
				.Cast<ExportMetadataAttribute>().ToList();

			// GetPropertyName yields the property's name, which is matched against the export
			// metadata names. First throws if the module type lacks that metadata entry.
			var moduleNameProperty = Owen.General.ExtensionMethods.GetPropertyName(() => ModuleName);
			var moduleNameMetadata = exportAttributes
				.First(item => string.Equals(item.Name, moduleNameProperty, StringComparison.InvariantCulture));
			_moduleName = moduleNameMetadata.Value.ToString();

			var companyProperty = Owen.General.ExtensionMethods.GetPropertyName(() => Company);
			var companyMetadata = exportAttributes
				.First(item => string.Equals(item.Name, companyProperty, StringComparison.InvariantCulture));
			_company = companyMetadata.Value.ToString();

			// SingleOrDefault gives null when there is no extension and throws when there are
			// several.
			_variableTypeExtension = inputDescription.Extensions.OfType<VariableTypeExtension>().SingleOrDefault();
			SetupModel();
		}

		/// <summary>
		/// Rebuilds state from a snapshot. The module must implement
		/// IModelDeserializable&lt;IModelInfo&gt;, and a null deserialized model raises the same
		/// exception as a missing interface.
		/// </summary>
		private InputDynamicElement(
			InputDynamicElementSnapshot snapshot,
			IInputOutputModule module,
			ElementBaseDirector director)
			: base(snapshot.ElementSnapshot, director)
		{
			if (module == null)
			{
				throw new ArgumentNullException("module");
			}

			_inputVariableIndex = snapshot.InputVariableIndex;

			var modelInfo = module as IModelDeserializable<IModelInfo>;
			if (modelInfo == null)
			{
				throw new NotImplementInterfaceException<IModelDeserializable<IModelInfo>>();
			}

			var model = modelInfo.Deserialize(snapshot.ModelSerializedData);
			if (model == null)
			{
				throw new NotImplementInterfaceException<IModelDeserializable<IModelInfo>>();
			}

			_elementProperties = module.CreateElementProperties(this, model);
			_moduleName = snapshot.ModuleName;
			_company = snapshot.Company;
			_variableTypeExtension = snapshot.TypeExtension;
			UsedBitMask = snapshot.UsedBitMask;

			// Single throws unless the snapshot has exactly one output port.
			_variableInfo = new InputVariableInfo(_inputVariableIndex)
			{
				NameVariable = title,
				TypeVariable = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Output).TypeLine
			};

			SetupModel();
		}

		/// <summary>
		/// The director's variable type comes from the snapshot's single output port.
		/// InitializeBySnapshot runs only after construction has finished.
		/// </summary>
		internal static InputDynamicElement FromSnapshot(InputDynamicElementSnapshot snapshot, IInputOutputModule module)
		{
			var variableType = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Output).TypeLine;
			var director = new InputOutputDirector(
				ElementBuilder.Instance,
				ElementBlock.FontName,
				snapshot.ElementSnapshot.FontSize,
				null,
				variableType,
				10f);

			var element = new InputDynamicElement(snapshot, module, director);
			element.InitializeBySnapshot(snapshot.ElementSnapshot, null);
			return element;
		}

		/// <summary>
		/// Throws when the properties cannot serialize their model or return null, so no snapshot
		/// is produced without model data.
		/// </summary>
		internal InputDynamicElementSnapshot CreateSnapshot()
		{
			var modelSerializable = _elementProperties as IModelSerializable;
			var modelData = modelSerializable == null ? null : modelSerializable.Serialize();
			if (modelData == null)
			{
				throw new InvalidOperationException();
			}

			return new InputDynamicElementSnapshot(
				CreateElementSnapshot(),
				_inputVariableIndex,
				_moduleName,
				_company,
				_variableTypeExtension,
				UsedBitMask,
				modelData);
		}

		[Obsolete]
		protected override void OnDeserialized()
		{
			// The variable type is read from the restored ports, then the properties are
			// reattached to this element and parameter handlers are subscribed again.
			_variableInfo = new InputVariableInfo(_inputVariableIndex)
			{
				NameVariable = title,
				TypeVariable = GetVariableTypeFromPorts(Ports)
			};

			_elementProperties.OnDeserialized(this);
			SetupModel();
		}

		#region Parameters model

		/// <summary>
		/// Call once per instance, since each call adds more subscriptions. Any parameter change is
		/// reported as a "ParameterValue" change carrying the old value. The parameter model whose
		/// name equals the extension name must exist, or First throws.
		/// </summary>
		private void SetupModel()
		{
			var parametersConfig = _elementProperties.GetParameterModels();
			foreach (var config in parametersConfig)
			{
				config.ValueChanged += (s, e) =>
				{
					OnPropertyTypeValueChanged(s, "ParameterValue", e.OldValue);
				};
			}

			// Setup variable type
			if (_variableTypeExtension == null) return;

			var variableTypeModel =
				_elementProperties.GetParameterModels().First(pm => pm.Name == _variableTypeExtension.Name);
			// The handler is wrapped in WeakEventHandler, and its Handler delegate is what gets
			// subscribed.
			variableTypeModel.ValueChanged += new WeakEventHandler<ValueChangedEventArgs>(
				VariableExtensionModelValueChanged)
				.Handler;
		}

		/// <summary>
		/// Maps the parameter's value text, through the extension, to a pin type and applies it to
		/// the ports.
		/// </summary>
		private void VariableExtensionModelValueChanged(object sender, ValueChangedEventArgs e)
		{
			var configuration = (IParameterModel) sender;
			var value = configuration.ParameterValue.ToString();

			var pinType = new GetPinTypeService().GetByParameterValue(value, _variableTypeExtension);
			SetPortType(pinType, -1);

		}

		#endregion

		public override IEnumerable<NCommand> GetContextMenuCommands(
			NDrawingView view,
			IContextMenuCommandFactory contextMenuCommandFactory)
		{
			// The block offers no context-menu commands.
			yield break;
		}

		protected override string GetToolTipContent()
		{
			return _elementProperties.Comment.ToHtml();
		}

		internal override object GetProperties()
		{
			return _elementProperties;
		}

		protected override void BuildToProgram(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
		{
			// Resolves the program variable and pushes it with the title supplied lazily.
			// Input-value pulling code is always emitted after any demultiplexing code.
			var inputVariable = _variableInfo.GetRealVariable(program);
			program.Stack.PushVariable(inputVariable, () => Title);

			// Генерация кода демультиплексации, если необходимо
			var asBitMaskSpecification = new InputElementAsBitMaskSpecification(program);
			if (asBitMaskSpecification.IsSatisfied(this))
			{
				compiler.GenerateDemultiplexerCode(
					inputVariable.Id,
					_variableInfo.GetGlobalVariableIndex(),
					program,
					context);
			}

			compiler.AddInputValuePullingCode(inputVariable, _variableInfo.GetGlobalVariableIndex(), program, context);
		}

		#region Delegate methods

		/// <summary>
		/// Cast is deferred, so an item that is not a Parameter throws only when the sequence is
		/// enumerated.
		/// </summary>
		public IEnumerable<IParameter> GetConfigurationParameters()
		{
			var factory = new DeviceParameterFactory();
			return _elementProperties.GetDeviceParameters(factory).Cast<Parameter>();
		}

		public void ValidateParameters(IDeviceCommunication deviceCommunication)
		{
			// Реализация не требуется
		}

		#endregion

		public override string ModuleName
		{
			get { return _moduleName; }
		}

		public override string Company
		{
			get { return _company; }
		}

		public override string Company_old
		{
			get { return _company_old; }
		}

		/// <summary>
		/// Yields exactly one descriptor, the variable info.
		/// </summary>
		public override IEnumerable<IVariableDescriptor> GetVariableDescriptors()
		{
			yield return _variableInfo;
		}

		/// <summary>
		/// Keeps the variable info's type in step with the port type. portId is not used.
		/// </summary>
		protected override void OnPortTypeChanged(int portId, VariableType variableType)
		{
			_variableInfo.TypeVariable = variableType;
		}
	}
}
