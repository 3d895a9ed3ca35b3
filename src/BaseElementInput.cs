/*
 * Abstract base for input elements: it sets up their diagram behaviour and shows simulated values.
 * Connectors route around the shape, copying is always allowed, and a title change updates the
 * first text primitive. During simulation, SimulationOutput resolves the variable from the first
 * BaseVariableInfo descriptor, converts its simulator value to bytes and posts the on/off state
 * and the displayed value to the synchronization context. DeinitializeIO restores the default
 * state, and assigning a variable descriptor is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Docking;
using Owen.Compiling;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    [Serializable]
    public abstract class BaseElementInput : Element, ISimulationIO, IVariableDescriptorContainer
    {
        #region Реализация интерфейса IVariableDescriptorContainer
        /// <summary>
        /// Получает перечисление дескрипторов переменных, соответствующих обновляемым переменным.
        /// </summary>
        /// <returns><see cref="IEnumerable{IVariableDescriptor}"/>.</returns>
        public abstract IEnumerable<IVariableDescriptor> GetVariableDescriptors();
        #endregion

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="BaseElementInput"/> указанного типа.
        /// </summary>
        protected BaseElementInput() { }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="BaseElementInput"/>.
        /// </summary>
        /// <param name="title">Заголовок.</param>
        /// <param name="pointTopLeft">Координаты верхнего угла.</param>
        /// <param name="isInvertOutput">Инвертированный выход.</param>
        /// <param name="buildDirector">Объект-построитель.</param>
        /// <param name="type">Тип реле.</param>
        protected BaseElementInput(string title, ElementBaseDirector buildDirector, NPointF pointTopLeft, bool isInvertOutput, FB type)
            : base(title, buildDirector, pointTopLeft, isInvertOutput, type) { }

        /// <inheritdoc />
        protected BaseElementInput(NPointF pointTopLeft, ElementBaseDirector buildDirector, FB type)
            : base(pointTopLeft, buildDirector, false, type) { }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="BaseElementInput"/> указанного типа с заданными параметрами.
        /// </summary>
        /// <param name="snapshot">Снимок.</param>
        /// <param name="buildDirector">Объект-построитель.</param>
        protected BaseElementInput(ElementSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot, buildDirector) { }

        /// <inheritdoc />
        internal override void BuildElement(ElementBaseDirector director)
        {
            // Applied after the base build, so connectors are routed around the input shape.
            base.BuildElement(director);
            RouteObstacleType = RouteObstacleType.Avoid;
        }

        /// <inheritdoc />
        protected override void OnTitleChanged()
        {
            base.OnTitleChanged();
            // Only the first text primitive receives the title; with none present, the change is
            // not displayed.
            NTextPrimitive prim = Primitives.Nodes.OfType<NTextPrimitive>().FirstOrDefault();
            if (prim != null)
                prim.Text = title;
        }

        /// <inheritdoc />
        internal override NAbilities GetProtection() => new NAbilities(Program.AbilitiesForConnections);

        /// <inheritdoc />
        internal override NRectangleF GetRectMove(NDrawingDocument document)
        {
            // Inputs may move anywhere within the document bounds as given, whereas outputs get
            // bounds inflated by 1.
            return document.Bounds;
        }

        /// <inheritdoc />
        public override void CreateNonSerializedObjects()
        {
            base.CreateNonSerializedObjects();
            // The Copy ability is added back after non-serialized objects are recreated; all other
            // mask bits are kept, and nothing changes if Copy is already set.
            if (!Protection.Copy)
            {
                Protection = new NAbilities(Protection.Mask | AbilitiesMask.Copy);
            }
        }

        /// <inheritdoc />
        public override void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // An element without an output value shape shows nothing.
            List<ShapeValue> shapes = OutputValueShapes;
            if (shapes.Count == 0)
            {
                return;
            }
            // The first BaseVariableInfo descriptor selects the variable; an input without one is
            // an error with a resource message.
            var desc = GetVariableDescriptors().OfType<BaseVariableInfo>().FirstOrDefault();
            if (desc == null)
            {
                throw new InvalidOperationException(Resources.VariableDescriptorNotDefined);
            }
            BaseVariable variable = desc.GetRealVariable(program);
            // Boolean variables convert as Boolean, and every other value type converts as U32.
            byte[] simulateValue = VariableValueConverter.Instance.ConvertFrom(variable.ValueSimulator,
                variable.Template.ValueType == VariableType.Boolean ? VariableType.Boolean : VariableType.U32);
            // Conversion runs on the calling thread; only the captured bytes and shape are used
            // inside the posted callback that updates the display.
            var shape = shapes[0];
            context.Post(() =>
            {
                // Any non-zero byte counts as on, so a U32 value of 256 turns the element on just
                // as 1 does.
                if (simulateValue.Any(item => item != 0))
                {
                    SetTurnOnState();
                }
                else
                {
                    SetTurnOffState();
                }
                shape.SetNewValue(simulateValue);
                shape.Visible = true;
            });
        }

        #region Реализация интерфейса ISimulationIO
        /// <inheritdoc />
        public void ResetIO(BaseCompiler compiler)
        { }

        /// <inheritdoc />
        public void InitializeIO(BaseCompiler compiler)
        { }

        /// <inheritdoc />
        public void DeinitializeIO()
        {
            // Ending simulation returns the shape to its default look; ResetIO and InitializeIO do
            // nothing for inputs.
            SetDefaultState();
        }
        #endregion

        #region Реализация интерфейса IVariableDescriptorContainer
        /// <exception cref="NotSupportedException">Всегда выбрасывается исключение.</exception>
        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor) =>
            throw new NotSupportedException();
        #endregion
    }
}
