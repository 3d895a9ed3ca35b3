/*
 * Abstract base for output elements, mirroring inputs for diagram behaviour: connectors route
 * around the shape, copying is always allowed and the title goes to the first text primitive.
 * During simulation, SimulationInput takes the value on top of the program stack and posts the
 * on/off state and the displayed value to the synchronization context. Outputs also take part in
 * execution ordering in the Output group, holding an order number and drawing a small order
 * marker. Assigning a variable descriptor is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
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
    public abstract class BaseElementOutput : Element, ISimulationIO, IOrderSorting, IVariableDescriptorContainer
    {
        /// <summary>
        /// Backing field for Order; CreateOrderShapes receives the number it displays as a separate
        /// argument.
        /// </summary>
        protected int orderExecution;

        #region Реализация интерфейса IVariableDescriptorContainer
        /// <summary>
        /// Получает перечисление дескрипторов переменных, соответствующих обновляемым переменным.
        /// </summary>
        /// <returns><see cref="IEnumerable{IVariableDescriptor}"/>.</returns>
        public abstract IEnumerable<IVariableDescriptor> GetVariableDescriptors();
        #endregion

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="BaseElementOutput"/> указанного типа.
        /// </summary>
        protected BaseElementOutput() { }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="BaseElementOutput"/> с заданными параметрами.
        /// </summary>
        /// <param name="title">Заголовок.</param>
        /// <param name="pointTopLeft">Координаты верхнего угла.</param>
        /// <param name="isInvertOutput">Инвертированный выход.</param>
        /// <param name="buildDirector">Объект-построитель.</param>
        /// <param name="type">Тип реле.</param>
        protected BaseElementOutput(string title, ElementBaseDirector buildDirector, NPointF pointTopLeft, bool isInvertOutput, FB type)
            : base(title, buildDirector, pointTopLeft, isInvertOutput, type) { }

        /// <inheritdoc />
        protected BaseElementOutput(NPointF pointTopLeft, ElementBaseDirector buildDirector, bool isInvertOutput, FB type)
            : base(pointTopLeft, buildDirector, isInvertOutput, type) { }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="BaseElementOutput"/> указанного типа с заданными параметрами.
        /// </summary>
        /// <param name="snapshot">Снимок.</param>
        /// <param name="buildDirector">Объект-построитель.</param>
        protected BaseElementOutput(ElementSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot, buildDirector) { }

        /// <inheritdoc />
        internal override void BuildElement(ElementBaseDirector director)
        {
            base.BuildElement(director);
            // Applied after the base build, so connectors are routed around the output shape.
            RouteObstacleType = RouteObstacleType.Avoid;
        }

        /// <inheritdoc />
        protected override void OnTitleChanged()
        {
            base.OnTitleChanged();
            // Only the first text primitive receives the title.
            NTextPrimitive prim = Primitives.Nodes.OfType<NTextPrimitive>().FirstOrDefault();
            if (prim != null)
                prim.Text = title;
        }

        /// <inheritdoc />
        internal override NAbilities GetProtection() => new NAbilities(Program.AbilitiesForConnections);
        
        /// <inheritdoc />
        internal override NRectangleF GetRectMove(NDrawingDocument document)
        {
            NRectangleF rect = document.Bounds;
            // Inflate(1, 1) widens each side by 1, so an output may move slightly past the
            // document bounds, unlike an input.
            rect.Inflate(1, 1);

            return rect;
        }

        /// <inheritdoc />
        public override void CreateNonSerializedObjects()
        {
            base.CreateNonSerializedObjects();
            // The Copy ability is restored after non-serialized objects are recreated, keeping the
            // other mask bits.
            if (!Protection.Copy)
            {
                Protection = new NAbilities(Protection.Mask | AbilitiesMask.Copy);
            }
        }

        /// <inheritdoc />
        public override void SimulationInput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // An element without an input value shape shows nothing.
            List<ShapeValue> shapes = InputsValueShapes;
            if (shapes.Count == 0)
            {
                return;
            }
            // Peek leaves the stack unchanged; the top entry is expected to be a StackCell holding
            // the value computed for this output.
            StackCell cell = program.Stack.Peek() as StackCell;
            byte[] value = cell.Value;
            var shape = shapes[0];
            // The state and displayed value are updated inside the posted callback, using the
            // bytes read before posting.
            context.Post(() =>
            {
                SetState(value);
                shape.SetNewValue(value);
                shape.Visible = true;
            });
        }

        /// <summary>
        /// Virtual so that subclasses can map the value differently. The default turns the element
        /// on for any non-zero byte and off for an all-zero or empty array.
        /// </summary>
        protected virtual void SetState(byte[] simulationValue) 
        {
            if (simulationValue.Any(item => item != 0))
            {
                SetTurnOnState();
            }
            else
            {
                SetTurnOffState();
            }
        }

        #region Реализация интерфейса ISimulationIO
        /// <inheritdoc />
        public void InitializeIO(BaseCompiler compiler)
        { }
        #endregion

        #region Реализация интерфейса ISimulationIO
        /// <inheritdoc />
        public void DeinitializeIO()
        {
            // Ending simulation returns the shape to its default look; InitializeIO and ResetIO do
            // nothing for outputs.
            SetDefaultState();
        }
        #endregion

        #region Реализация интерфейса ISimulationIO
        /// <inheritdoc />
        public void ResetIO(BaseCompiler compiler)
        { }
        #endregion

        #region Реализация интерфейса IOrderSorting
        /// <inheritdoc />
        public GroupOrder OrderGroup => GroupOrder.Output;

        /// <inheritdoc />
        public int Order
        {
            // The value is stored as given, with no range check.
            get => orderExecution;
            set => orderExecution = value;
        }

        /// <summary>
        /// Builds an 8 by 6 marker centered on the main primitive; with its center at (40, 20), the
        /// marker spans (36, 17) to (44, 23).
        /// </summary>
        public ShapeOrderExecution CreateOrderShapes(int executionOrder)
        {
            NRectangleF rectMainPrim = GetMainPrimitiveWidth();
            return new ShapeOrderExecution(new NRectangleF(rectMainPrim.Center.X - 4, rectMainPrim.Center.Y - 3, 8, 6), this)
            {
                ExecutionOrder = executionOrder
            };
        }
        #endregion

        #region Реализация интерфейса IVariableDescriptorContainer
        /// <exception cref="NotSupportedException">Всегда выбрасывается исключение.</exception>
        public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor) => 
            throw new NotSupportedException();
        #endregion
    }
}
