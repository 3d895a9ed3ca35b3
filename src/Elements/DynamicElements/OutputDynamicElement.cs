/*
 * Diagram element for one device output. It holds the output's variable index, a properties model
 * created by the I/O module, the module name and company, and a variable descriptor that is not
 * serialized. It is built either from an output description plus a module, with name and company
 * read from the module type's export metadata, or from a snapshot through FromSnapshot, which
 * CreateSnapshot produces in reverse. When the program is built, it pops the top stack value into
 * the output variable's simulation value and then builds a constant carrying the output's program
 * index. Simulation state is shown as on or off when the properties model implements
 * IOutputStateProperty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.DynamicElements;
using System.ComponentModel;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using Nevron.UI.WinForm.Controls;
using Nevron.Diagram;
using Owen.Compiling.Export;
using Owen.Compiling;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ProgramRelayFBD.Elements.DynamicElements
{
    /// <summary>
    /// Binary-serializable. _variableInfo is excluded and is rebuilt in OnDeserialized.
    /// </summary>
    [Serializable]
    internal sealed class OutputDynamicElement : BaseOutputDynamicElement, IConfigurationParameters
    {
        private readonly int _indexOutput;
        private readonly IDynamicElementProperties _elementProperties;
        private readonly string _moduleName;
        private readonly string _company;
        /// <summary>
        /// Neither constructor assigns this field, so Company_old returns null for the elements
        /// they create.
        /// </summary>
        private readonly string _company_old;
        /// <summary>
        /// Because serialization skips this field, both constructors and OnDeserialized each
        /// rebuild it.
        /// </summary>
        [NonSerialized]
        private BaseVariableInfo _variableInfo;

        public override IDynamicElementProperties Properties
        {
            get
            {
                return _elementProperties;
            }
        }

        public override int Index
        {
            get
            {
                return _indexOutput;
            }
        }

        /// <summary>
        /// Создать экземпляр элемента выходов
        /// </summary>
        public OutputDynamicElement()
        {
        }

        /// <summary>
        /// Создать экземпляр элемента выходов
        /// </summary>
        public OutputDynamicElement(IInputOutputDescription outputDescription, IInputOutputModule moduleInfo, ElementBaseDirector director, NPointF pointTopLeft)
            : base(outputDescription.Title, director, pointTopLeft, false, FB.WriteToFB)
        {
            // A null module and a module that lacks IInOutModelFactory both end here with
            // ArgumentNullException.
            var ioSource = moduleInfo as IInOutModelFactory;
            if (ioSource == null)
            {
                throw new ArgumentNullException("moduleInfo", Resources.ModelFactoryNotImplementation);
            }
            _indexOutput = outputDescription.VariableIndex;

            // A specification check on the description decides whether the output uses a bit mask.
            UsedBitMask = InOutDescriptionAsBitMaskSpecification.Instance.IsSatisfied(outputDescription);
            // The descriptor takes its name from the element title. Its type starts as the
            // description's pin type, and OnPortTypeChanged updates it later.
            _variableInfo = new OutputVariableInfo(_indexOutput)
            {
                NameVariable = this.title,
                TypeVariable = outputDescription.PinType
            };

            // The model is created first and then wrapped in properties bound to this element.
            // GetProperties, the tooltip, snapshots and device parameters all read
            // _elementProperties.
            var element = ioSource.CreateModel(outputDescription);
            _elementProperties = moduleInfo.CreateElementProperties(this, element);

            // When the description has none, the text falls back to a resource prefix followed by
            // the title.
            this.descriptor = outputDescription.Description ?? Resources.String64 + this.title;
            // Execution order is one-based: output index 0 gets order 1, and index 3 gets order 4.
            this.orderExecution = _indexOutput + 1;

            // Module name and company come from ExportMetadata attributes on the module's runtime
            // type. They are matched by the names of the ModuleName and Company properties.
            var attributes = moduleInfo.GetType()
                .GetCustomAttributes(typeof(ExportMetadataAttribute))
                .Cast<ExportMetadataAttribute>()
                .ToList();
            var moduleNameProperty = Owen.General.ExtensionMethods.GetPropertyName<string>(() => ModuleName);
            // First throws InvalidOperationException if no metadata entry has this name, and
            // Value.ToString throws if that entry's value is null.
            ExportMetadataAttribute moduleNameAttribut = attributes.First(item => string.Equals(item.Name, moduleNameProperty, StringComparison.InvariantCulture));
            _moduleName = moduleNameAttribut.Value.ToString();

            var companyProperty = Owen.General.ExtensionMethods.GetPropertyName<string>(() => Company);
            ExportMetadataAttribute companyNameAttribut = attributes.First(item => string.Equals(item.Name, companyProperty, StringComparison.InvariantCulture));
            _company = companyNameAttribut.Value.ToString();
        }

        /// <summary>
        /// Инициализировать экземпляр элемента из снапшота
        /// </summary>
        private OutputDynamicElement(OutputDynamicElementSnapshot snapshot, IInputOutputModule module, ElementBaseDirector director)
            : base(snapshot.ElementSnapshot, director)
        {
            // Unlike the description path, a null module is checked explicitly here.
            if (module == null)
            {
                throw new ArgumentNullException("module");
            }
            _indexOutput = snapshot.OutputVariableIndex;
            // The snapshot path needs a module that can deserialize models, whereas the
            // description path needs IInOutModelFactory.
            var modelDeserializer = module as IModelDeserializable<IModelInfo>;
            if (modelDeserializer == null)
            {
                throw new NotImplementInterfaceException<IModelDeserializable<IModelInfo>>();
            }
            // The module turns the snapshot's serialized model data back into a model, which is
            // then wrapped in properties just as in the other constructor.
            var modelInfo = modelDeserializer.Deserialize(snapshot.ModelSerializedData);
            this._elementProperties = module.CreateElementProperties(this, modelInfo);
            this._moduleName = snapshot.ModuleName;
            this._company = snapshot.Company;
            this.UsedBitMask = snapshot.UsedBitMask;
            this.orderExecution = snapshot.OrderExecution;
            // Single throws unless the snapshot has exactly one input port. That port's line type
            // becomes the variable type.
            var itemPort = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Input);
            this._variableInfo = new OutputVariableInfo(_indexOutput)
            {
                NameVariable = this.title,
                TypeVariable = itemPort.TypeLine,
            };
        }

        internal static OutputDynamicElement FromSnapshot(OutputDynamicElementSnapshot snapshot, IInputOutputModule module)
        {
            // Uses the same single-input-port lookup as the private constructor, here to give the
            // director the variable type before the element exists.
            var itemPort = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Input);
            var variableType = itemPort.TypeLine;
            // The director is built from the snapshot's font size and the port type, because the
            // base constructor needs it.
            var director = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, snapshot.ElementSnapshot.FontSize, variableType, null, 10f);
            var element = new OutputDynamicElement(snapshot, module, director);
            // Base initialization from the element snapshot runs only after the constructor has
            // restored this class's fields.
            element.InitializeBySnapshot(snapshot.ElementSnapshot, null);
            return element;
        }

        public OutputDynamicElementSnapshot CreateSnapshot()
        {
            // Properties must implement IModelSerializable. The serialized model is what the
            // snapshot constructor later passes to the module's deserializer.
            var modelSerializer = this.Properties as IModelSerializable;
            if (modelSerializer == null)
            {
                throw new NotImplementInterfaceException<IModelSerializable>();
            }
            // The argument order matches the snapshot members the private constructor reads back:
            // index, module name, company, bit mask, execution order and model data.
            return new OutputDynamicElementSnapshot(CreateElementSnapshot(), _indexOutput, _moduleName,
                _company, this.UsedBitMask, this.orderExecution, modelSerializer.Serialize());
        }

        [Obsolete]
        protected override void OnDeserialized()
        {
            // After deserialization, the type is taken from the restored ports; the other paths
            // use the description's pin type or the snapshot's input port.
            this._variableInfo = new OutputVariableInfo(_indexOutput)
            {
                NameVariable = this.title,
                TypeVariable = Element.GetVariableTypeFromPorts(this.Ports),
            };
            // Lets the properties object reattach to this element once deserialization is done.
            this._elementProperties.OnDeserialized(this);
        }

        public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view, IContextMenuCommandFactory contextMenuCommandFactory)
        {
            // Yields an empty sequence, so this element offers no context menu commands.
            yield break;
        }

        protected override string GetToolTipContent()
        {
            return this._elementProperties.Comment.ToHtml();
        }

        internal override object GetProperties()
        {
            return _elementProperties;
        }

        protected override void BuildToProgram(ProgramCode program, Owen.Compiling.ICompiler compiler, ISynchronizationContext context)
        {
            // Expects the value of the connected input on top of the program stack.
            var item = program.Stack.Pop();
            // Copies that value into the output variable's simulation value before the constant is
            // emitted.
            this._variableInfo.GetVariable(program).SetSimulationValue(item.Value);
            // The constant uses this element's FB type, and its value is the program's output
            // index for _indexOutput.
            var constElement = ConstantElement<int>.Create(this.typeFB, program.GetOutput(_indexOutput));
            constElement.Build(program, compiler, context);
        }

        public IEnumerable<IParameter> GetConfigurationParameters()
        {
            var factory = new DeviceParameterFactory();
            // Cast is lazy: an item that is not a Parameter throws InvalidCastException only when
            // the sequence is enumerated.
            return _elementProperties.GetDeviceParameters(factory).Cast<Parameter>();
        }

        public void ValidateParameters(IDeviceCommunication deviceCommunication)
        {
        }

        public override string ModuleName
        {
            get
            {
                return _moduleName;
            }
        }

        public override string Company
        {
            get
            {
                return _company;
            }
        }

        public override string Company_old
        {
            get
            {
                return _company_old;
            }
        }

        public override IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            // Always exactly one descriptor, the output variable.
            yield return this._variableInfo;
        }

        protected override void OnPortTypeChanged(int portId, VariableType variableType)
        {
            // There is only one variable, so portId is ignored and any port change sets its type.
            this._variableInfo.TypeVariable = variableType;
        }

        protected override void SetState(byte[] simulationValue)
        {
            // Properties that know the output's state decide on or off from the raw simulation
            // bytes. Otherwise the base display logic applies.
            var outputStateProperty = _elementProperties as IOutputStateProperty;
            if (outputStateProperty != null)
            {
                if (outputStateProperty.IsOn(simulationValue))
                {
                    this.SetTurnOnState();
                }
                else
                {
                    this.SetTurnOffState();
                }
                return;
            }
            base.SetState(simulationValue);
        }
    }
}
