/*
 * Lets the user click elements during simulation to change their simulated values.
 * InitializeElement sets the element's cursor to a hand when a click handler exists and makes this
 * singleton its mouse handler. A left mouse-down finds the nearest Element up from the hit node
 * and runs its handler. The handler toggles a discrete value or asks for a new Hex or Int value
 * and queues a commit before the next compile. It also freezes the element in the on or off state.
 * Variable elements are also reset to their default state after compile.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Commands;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    public sealed class SimulationModeMouseActionService : BaseMouseActionService, IElementMouseActionService
    {
        /// <summary>
        /// Single shared instance; the constructor is private.
        /// </summary>
        public static IElementMouseActionService Instance { get; } = new SimulationModeMouseActionService();

        private SimulationModeMouseActionService() { }

        public void InitializeElement(Element element)
        {
            NStyle style = CloneElementStyle(element.Style);
            // Устанавливаем курсор нажатия
            style.InteractivityStyle.Cursor.Type = GetHandler(element) != null ? CursorType.Hand : CursorType.Default;
            element.Style = style;
            element.MouseActionService = this;
        }

        /// <summary>
        /// Double-clicks do nothing in simulation mode.
        /// </summary>
        public void HandleDoubleClick(Element element, INView drawingView)
        {
        }

        public void HandleMouseDown(NMouseEventArgs args)
        {
            if (args.Button != MouseButtons.Left)
                return;
            // The hit node may be a child primitive, so the search walks up to the first Element.
            Element element = args.HitNode.GetSelfAndParentNodes().OfType<Element>().FirstOrDefault();
            if (element == null)
                return;

            var view = args.View as NDrawingView;
            if (view == null)
                throw new InvalidOperationException();

            GetHandler(element)?.Invoke(element, view);
        }

        private static Action<Element, NDrawingView> GetHandler(Element element)
        {
            // Every input element is clickable.
            if (element is BaseElementInput)
                return OnElementInputMouseDown;

            // Only exact ElementVariable or exact ElementNetReading types qualify, not subclasses,
            // and only when their single variable is not virtual.
            if ((element is ElementVariable && !element.GetType().IsSubclassOf(typeof(ElementVariable)))
                || (!(element is ElementVariable) && element is ElementNetReading && !element.GetType().IsSubclassOf(typeof(ElementNetReading))))
            {
                var container = element as IVariableDescriptorContainer;
                if (container != null && !container.GetVariableDescriptors().Cast<BaseVariableInfo>().Single().IsVirtual)
                    return OnElementVariableMouseDown;
            }
            return null;
        }

        private static void OnElementVariableMouseDown(Element element, NDrawingView drawingView)
        {
            var simulatorService = (DrawingSimulationService)(drawingView.GetServiceOfType(typeof(DrawingSimulationService))??throw new InvalidOperationException());
            OnElementMouseDown(element, simulatorService);

            // After the next compile the element returns to its default state.
            simulatorService.AddAfterCompileCommand(new ActionCommand<ProgramCode>(programCode =>
            {
                element.SetDefaultState();
            }));
        }

        private static void OnElementInputMouseDown(Element element, NDrawingView drawingView)
        {
            var simulatorService = (DrawingSimulationService)(drawingView.GetServiceOfType(typeof(DrawingSimulationService)) ?? throw new InvalidOperationException());
            OnElementMouseDown(element, simulatorService);
        }

        private static void OnElementMouseDown(Element element, DrawingSimulationService simulatorService)
        {
            // The element must expose exactly one variable descriptor, or Single throws.
            IVariableDescriptor variableDescriptor = ((IVariableDescriptorContainer)element).GetVariableDescriptors().Single();
            var baseVariable = (BaseVariable)simulatorService.GetVariable(variableDescriptor);
            VariableType variableType = variableDescriptor.TypeVariable;
            byte[] baseVariableValue = VariableValueConverter.Instance.ConvertFrom(baseVariable.ValueSimulator, variableType);
            byte[] valueCommited;
            // If a new value is accepted it is converted, trimmed to the template type's size and
            // passed through ComplementBytes(4). If the dialog is cancelled the current bytes are
            // committed unchanged.
            if (ChangeVariableValue(variableType, VariableValueConverter.Instance.ConvertTo(baseVariableValue, variableType), out object newVariableValue))
                valueCommited = AlignValueByVariableType(VariableValueConverter.Instance.ConvertFrom(newVariableValue, variableType), baseVariable.Template.ValueType).ComplementBytes(4).ToArray();
            else
                valueCommited = baseVariableValue;
            simulatorService.AddBeforeCompileCommand(new SchemeVariableValueCommitCommand(valueCommited, variableDescriptor, element));

            // Any non-zero byte shows the element as on; all zero bytes show it as off. A discrete
            // 0 toggled to 1 turns it on.
            if (valueCommited.Any(item => item != 0))
            {
                element.SetTurnOnState();
                element.FreezeState();
            }
            else
            {
                element.SetTurnOffState();
                element.FreezeState();
            }

            element.BringToFront();
        }

        private static bool ChangeVariableValue(VariableType variableType, object value, out object result)
        {
            switch (variableType)
            {
                case VariableType.Discrete:
                    // The toggle maps 0 to 1 and any non-zero value to 0, so 5 becomes 0; it
                    // always reports a change.
                    result = (Convert.ToUInt32(value) == 0) ? (uint)1 : 0;
                    return true;
                case VariableType.Hex:
                case VariableType.Int:
                    // Hex and Int values come from a dialog, whose result decides whether a change
                    // is made.
                    return ChangeValueForm.ShowChangeValueForm(Program.MainForm, value, out result);
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Keeps the first SizeOf bytes; if SizeOf returns 2, a four-byte array keeps its first two
        /// bytes.
        /// </summary>
        private static byte[] AlignValueByVariableType(System.Collections.Generic.IEnumerable<byte> value, VariableType variableType) =>
            value.Take(Architecture.SizeOf(variableType)).ToArray();
    }
}
