/*
 * Represents a diagram input block bound to one input variable of an extension module. It is built
 * either from a module description (public constructor) or from a snapshot (FromSnapshot), and
 * both paths finish with SetupModel, which subscribes to the parameter models' change events.
 * During compilation BuildToProgram pushes the module's real variable onto the program stack, may
 * emit demultiplexer code, and then emits code that pulls the input value. The variable info is
 * not serialized, so OnDeserialized rebuilds it from the output port type. The port type can
 * follow a parameter chosen in the block's properties when a VariableTypeExtension is present.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.General.Extensins;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.ExtensionModules;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    [Serializable]
    class ModuleInputElement : BaseInputDynamicElement, IConfigurationParameters
    {
        private readonly int _inputVariableIndex;
        private readonly IDynamicElementProperties _elementProperties;
        private readonly string _moduleName;
        private readonly string _company;
        private readonly string _company_old;
        private readonly IDeviceModuleModelInfo _deviceModuleModel;
        /// <summary>
        /// Not serialized; OnDeserialized rebuilds it from the output port type, and the snapshot
        /// constructor rebuilds it from VariableInfoSnapshot.
        /// </summary>
        [NonSerialized]
        private ModuleInputVariableInfo _variableInfo;
        /// <summary>
        /// Older serialized data without this field deserializes it as null, and SetupModel then
        /// skips the type-dependency subscription.
        /// </summary>
        [OptionalField(VersionAdded = 1)]
        private readonly VariableTypeExtension _dependencyOnParameterPinType;

        internal IDeviceModuleModelInfo DeviceModuleModel => _deviceModuleModel;

        public override IDynamicElementProperties Properties => _elementProperties;

        public override int Index => _inputVariableIndex;

        public ModuleInputElement()
        {
        }

        public ModuleInputElement(string title,
            IInputOutputDescription inputDescription,
            IInputOutputModule moduleInfo,
            ElementBaseDirector director,
            NPointF pointTopLeft,
            IDeviceModuleModelInfo deviceModuleModel)
        : base(title, director, pointTopLeft, false, FB.SB)
        {
            // The pattern test both checks and casts, so a null moduleInfo and one that is not an
            // IInOutModelFactory both end in this exception.
            if (!(moduleInfo is IInOutModelFactory inOutModelFactory))
                throw new ArgumentNullException(nameof(moduleInfo), Resources.ModelFactoryNotImplementation);
            _deviceModuleModel = deviceModuleModel;

            _inputVariableIndex = inputDescription.VariableIndex;
            // A non-null value here wins in BuildToProgram; only a null value lets the variable's
            // value type decide.
            UsedBitMask = DomainLayer.InOutDescriptionAsBitMaskSpecification.Instance.IsSatisfied(inputDescription);
            // Line breaks in multi-line titles become spaces so the variable name stays on one
            // line; for example "In" + NewLine + "1" becomes "In 1".
            _variableInfo = CreateVariableInfo(_inputVariableIndex, title.Replace(Environment.NewLine, " "), inputDescription.PinType);
            _elementProperties = moduleInfo.CreateElementProperties(this, inOutModelFactory.CreateModel(inputDescription));
            descriptor = $"{Resources.String63}{title} {deviceModuleModel.Name}";
            // Module name and company come from ExportMetadata attributes on the module's type,
            // matched by the names of the ModuleName and Company properties; First throws if
            // either entry is missing.
            var attributes = moduleInfo.GetType().GetCustomAttributes(typeof (ExportMetadataAttribute)).Cast<ExportMetadataAttribute>().ToList();
            var moduleNameProperty = ((Expression<Func<string>>)(() => ModuleName)).GetPropertyName();
            _moduleName = attributes.First(item => string.Equals(item.Name, moduleNameProperty, StringComparison.InvariantCulture)).Value.ToString();
            var companyProperty = ((Expression<Func<string>>)(() => Company)).GetPropertyName();
            _company = attributes.First(item => string.Equals(item.Name, companyProperty, StringComparison.InvariantCulture)).Value.ToString();
            // Null when the description has no such extension; SingleOrDefault throws if there are
            // several.
            _dependencyOnParameterPinType = inputDescription.Extensions.OfType<VariableTypeExtension>().SingleOrDefault();
            // Runs last because it needs both _elementProperties and _dependencyOnParameterPinType
            // to be set.
            SetupModel();
        }

        private ModuleInputElement(ModuleInputElementSnapshot snapshot, IInputOutputModule moduleInfo, ElementBaseDirector buildDirector)
        : base(snapshot.ElementSnapshot, buildDirector)
        {
            _inputVariableIndex = snapshot.InputVariableIndex;
            _moduleName = snapshot.ModuleName;
            _company = snapshot.Company;
            _dependencyOnParameterPinType = snapshot.TypeExtension;

            // The module must implement IModelDeserializable to restore the model; otherwise
            // construction fails with an exception.
            var model = (moduleInfo as IModelDeserializable<IModelInfo>)?.Deserialize(snapshot.ModelSerializedData)
                             ?? throw new NotImplementInterfaceException<IModelDeserializable<IModelInfo>>();
            _elementProperties = moduleInfo.CreateElementProperties(this, model);

            _variableInfo = new ModuleInputVariableInfo(snapshot.VariableInfoSnapshot);
            // Stands in until the real module model is known; the event below passes the module's
            // unique id, this element and a handle to the _deviceModuleModel field.
            _deviceModuleModel = NotResolvedDeviceModuleModel.Instance;

            DomainEvents.Raise(new ReferenceToExtensionModuleDiscoveredEvent(
                snapshot.ExtensionModuleUId,
                this,
                typeof(ModuleInputElement).GetFieldHandle(nameof(_deviceModuleModel))));
        }

        internal static ModuleInputElement FromSnapshot(ModuleInputElementSnapshot snapshot, IInputOutputModule moduleInfo)
        {
            // The snapshot must have exactly one output port; Single throws otherwise. That port's
            // line type becomes the director's output type.
            var variableType = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Output).TypeLine;
            var director = new Factories.ElementBuilders.InputOutputDirector(
                Factories.ElementBuilder.Instance,
                fontName: ElementBlock.FontName,
                fontSize: ElementBlock.FontSize,
                typeInput: null,
                typeOutput: variableType,
                width: 10);
                                       
            var instance = new ModuleInputElement(snapshot, moduleInfo, director);
            // Order matters: the element is initialized from its snapshot first, and SetupModel
            // runs only after the properties exist.
            instance.InitializeBySnapshot(snapshot.ElementSnapshot, null);
            instance.SetupModel();

            return instance;
        }

        public ModuleInputElementSnapshot CreateSnapshot()
        {
            // Properties that cannot serialize their model make snapshot creation fail with
            // InvalidOperationException.
            var modelSerializeData = (_elementProperties as IModelSerializable)?.Serialize() ??
                                     throw new InvalidOperationException();

            return new ModuleInputElementSnapshot(
                CreateElementSnapshot(),
                _inputVariableIndex,
                _moduleName,
                _company,
                _deviceModuleModel.UniqueId,
                _dependencyOnParameterPinType,
                modelSerializeData,
                _variableInfo.CreateSnapshot());
        }

        private void SetupModel()
        {
            foreach (var parameterModel in _elementProperties.GetParameterModels())
            {
                // Every parameter change is passed on as a "ParameterValue" property change
                // carrying the old value.
                parameterModel.ValueChanged += (s, e) => OnPropertyTypeValueChanged(s, "ParameterValue", e.OldValue);
            }

            // Подписка на зависимости типа переменной от параметра выбранного в блоке.
            if (_dependencyOnParameterPinType == null)
                return;
            // First throws if no parameter model has the extension's name.
            var pmTypeModel = _elementProperties.GetParameterModels().First(pm => pm.Name == _dependencyOnParameterPinType.Name);
            // This parameter also got the general handler in the loop above, so one change to it
            // raises the notification twice: once from that handler and once from
            // VariableExtensionModelValueChanged.
            pmTypeModel.ValueChanged += new WeakEventHandler<ValueChangedEventArgs>(VariableExtensionModelValueChanged).Handler;
        }

        private void VariableExtensionModelValueChanged(object sender, ValueChangedEventArgs e)
        {
            var pmTypeModel = (IParameterModel) sender;
            try
            {
                // Maps the parameter's text value to a pin type through the extension, then
                // retypes the port.
                SetPortType(new GetPinTypeService().GetByParameterValue(pmTypeModel.ParameterValue.ToString(), _dependencyOnParameterPinType));
                OnPropertyTypeValueChanged(sender, "ParameterValue", e.OldValue);
            }
            catch (Exception)
            {
                // A failed retype marks the change as canceled before rethrowing, so the sender
                // can see the change was refused.
                e.Canceled = true;
                throw;
            }
        }

        protected override void OnDeserialized()
        {
            // Recovers the type from the ports because the variable info itself was not
            // serialized.
            var variableType = GetVariableTypeFromPorts(Ports);
            _variableInfo = CreateVariableInfo(_inputVariableIndex, title.Replace(Environment.NewLine, " "), variableType);
            _elementProperties.OnDeserialized(this);

            SetupModel();
        }

        private ModuleInputVariableInfo CreateVariableInfo(int inputVariableIndex, string nameVariable, VariableType variableType)
        {
            // A type of -1 is treated as "no type" and falls back to UInt16.
            return new ModuleInputVariableInfo(variableType == (VariableType)(-1) ? VariableType.UInt16 : variableType, _deviceModuleModel, inputVariableIndex)
            {
                NameVariable = nameVariable
            };
        }

        public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, DomainLayer.Factories.IContextMenuCommandFactory contextMenuCommandFactory)
        {
            // The block offers no context menu commands.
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
            // Resolves the module variable inside this program, then pushes it so that blocks
            // wired to the output read it.
            var variable = _variableInfo.GetRealVariable(program);
            program.Stack.PushVariable(variable, () => Title);

            // A stored UsedBitMask decides; when it is null, DefineBitMaskByVariableType chooses
            // from the variable's value type.
            if (UsedBitMask ?? DefineBitMaskByVariableType(variable.Template.ValueType))
            {
                compiler.GenerateDemultiplexerCode(variable.Id, _variableInfo.GetGlobalVariableIndex(), program, context);
            }

            // Always emitted, after any demultiplexer code, using the same global variable index.
            compiler.AddInputValuePullingCode(variable, _variableInfo.GetGlobalVariableIndex(), program, context);
        }
        #region | Реализация IConfigurationParameters |
        public IEnumerable<IParameter> GetConfigurationParameters()
        {
            yield break;
        }

        public IEnumerable<Parameter> GetConfigurationParameters(IDeviceParameterFactory parameterFactory)
        {
            yield break;
        }

        /// <summary>
        /// The block has no device parameters to check.
        /// </summary>
        public void ValidateParameters(IDeviceCommunication deviceCommunication)
        {
            // ничего не проверяем
            return;
        }

        #endregion
        #region | Dynamic Properties |

        public override string ModuleName => _moduleName;
        public override string Company => _company;
        public override string Company_old => _company_old;

        #endregion

        protected override void OnTitleChanged()
        {
            base.OnTitleChanged();

            // Rebuilds the descriptor in the same format the constructor uses, so it follows
            // renames.
            descriptor = Resources.String63 + title + " " + _deviceModuleModel.Name;
        }

        public override IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            // Yields this block's single variable descriptor.
            yield return _variableInfo;
        }

        protected override void OnPortTypeChanged(int portId, VariableType variableType)
        {
            // Keeps the variable info's type in step with the port's type.
            _variableInfo.TypeVariable = variableType;
        }
    }
}
