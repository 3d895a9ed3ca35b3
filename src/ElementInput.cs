/*
 * Represents an input block on the relay scheme and ties it to a program input variable identified
 * by an input index. An element is built in one of two ways: Create builds it from an input signal
 * descriptor, and FromSnapshot rebuilds it from a saved snapshot. Both assign the property object
 * and the variable info before running their initialization step, and CreateSnapshot writes the
 * element back out together with its index. During compilation BuildToProgram resolves the
 * variable info against the program, pushes it onto the program stack and emits a constant
 * carrying the variable id. The variable info is excluded from serialization, so the
 * deserialization hook rebuilds it from the index, the title and the port types.
 */
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using Owen.Compiling;
using Owen.Compiling.Export;
using Owen.ProgrammableRelay;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace ProgramRelayFBD
{
    /// <summary>Входной элемент.</summary>
    [Serializable]
    public class ElementInput : BaseElementInput
    {
        /// <summary>Создает элемент по дескриптору входного сигнала, генерируя имя входа по умолчанию.</summary>
        /// <param name="inputDescription">Дескриптор входного сигнала.</param>
        /// <param name="indexInput">Индекс входа.</param>
        /// <param name="pointTopLeft">Точка элемента.</param>
        /// <param name="buildDirector">Строитель.</param>
        public static ElementInput Create(InOutDescription inputDescription, int indexInput, NPointF pointTopLeft, ElementBaseDirector buildDirector)
        {
            var result = new ElementInput(inputDescription.Title, inputDescription.Description, indexInput, pointTopLeft, buildDirector) { defaultValue = 0};
            result.property = new Element.PropertyElement(result);
            // The variable type follows the descriptor's pin type: a discrete pin gives a discrete
            // variable, and every other pin type gives an analog one.
            result._variableInfo = new InputVariableInfo(indexInput)
            { NameVariable = result.title, TypeVariable = inputDescription.PinType == InOutDescription.LogicalPinType.Discret ? VariableType.Discret : VariableType.Analog };
            // Initialize is called only after the default value, the property object and the
            // variable info are all set.
            result.Initialize();
            return result;
        }

        /// <summary>Создает элемент по его снимку.</summary>
        /// <param name="snapshot">Снимок элемента.</param>
        internal static ElementInput FromSnapshot(ElementInputSnapshot snapshot)
        {
            // Single throws unless the saved ports contain exactly one output port. That port's
            // line type becomes the variable type for both the director and the variable info.
            var typeVar = snapshot.ElementSnapshot.Ports.Single(item => item.TypePort == PortType.Output).TypeLine;
            var directorBuilder = new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, snapshot.ElementSnapshot.FontSize, null, typeVar);
            var result = new ElementInput(snapshot, directorBuilder);
            // The property object is restored from the saved element data rather than created with
            // defaults.
            result.property = new Element.PropertyElement(result, snapshot.ElementSnapshot);
            result._variableInfo = new InputVariableInfo(snapshot.Index)
            {
                NameVariable = snapshot.ElementSnapshot.Title,
                TypeVariable = typeVar
            };
            // InitializeBySnapshot rebuilds the element from the saved element snapshot instead of
            // calling Initialize.
            result.InitializeBySnapshot(snapshot.ElementSnapshot);
            return result;
        }

        /// <summary>Создает снимок элемента.</summary>
        public ElementInputSnapshot CreateSnapshot()
        {
            return new ElementInputSnapshot(CreateElementSnapshot(), indexInput);
        }

        internal int IndexInput => indexInput;

        /// <summary>
        /// The input index is written into snapshots and is serialized. _variableInfo is not
        /// serialized and has to be rebuilt after loading.
        /// </summary>
        protected int indexInput;
        [NonSerialized]
        protected BaseVariableInfo _variableInfo;

        protected ElementInput(string title, string description, int indexInput, NPointF pointTopLeft,
            ElementBaseDirector buildDirector): base(pointTopLeft, buildDirector, FB.Input)
        {
            this.title = title;
            this.indexInput = indexInput;
            // When no description is given, the descriptor is the resource prefix followed by the
            // title.
            descriptor = description ?? Resources.String63 + title;
        }
        protected ElementInput(int indexInput, NPointF pointTopLeft, ElementBaseDirector builderDirector) : base(pointTopLeft,
            builderDirector, FB.Input)
        {
            this.indexInput = indexInput;
            descriptor = Resources.String63 + title;
        }

        public ElementInput(){}

        protected ElementInput(ElementInputSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementSnapshot, buildDirector)
        {
            indexInput = snapshot.Index;
            defaultValue = 0;
        }

        /// <summary>
        /// This runtime serialization hook forwards to the virtual overload, so a derived element
        /// can rebuild its variable info in its own way.
        /// </summary>
        [OnDeserialized]
        [Obsolete]
        void OnDeserialized(StreamingContext sc)
        {
            OnDeserialized();
        }

        [Obsolete]
        protected virtual void OnDeserialized()
        {
            // The variable type is read back from the current ports, because _variableInfo itself
            // was not serialized.
            _variableInfo = new InputVariableInfo(indexInput) { NameVariable = title, TypeVariable = GetVariableTypeFromPorts(Ports) };
        }

        public override IEnumerable<NCommand> GetContextMenuCommands(NDrawingView view,
            IContextMenuCommandFactory contextMenuCommandFactory)
        {
            // Returns an empty sequence, so input elements add no context menu commands.
            yield break;
        }

        protected override void BuildToProgram(ProgramCode program, Owen.Compiling.ICompiler compiler, ISynchronizationContext context)
        {
            // The stored variable info is resolved to the program's real variable before it is
            // pushed. The title is passed as a delegate and is read only when needed.
            var varInfo = _variableInfo.GetRealVariable(program);
            program.Stack.PushVariable(varInfo, () => Title);
            // After the push, a constant of this element's block type that carries the variable id
            // is built into the same program.
            var constantElement = ConstantElement<int>.Create(TypeFB, varInfo.Id);
            constantElement.Build(program, compiler, context);
        }

        public override IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            // The element exposes exactly one variable descriptor, the one returned by the
            // overridable GetVariableDescriptor.
            yield return GetVariableDescriptor();
        }

        protected internal virtual IVariableDescriptor GetVariableDescriptor()
        {
            return _variableInfo;
        }
    }
}
