/*
 * Drives online debugging of a relay program. OnlineDebuggingService queues the enable sequence
 * through a task launcher: build the user program, verify it against the device over a Modbus
 * serial port, switch the scheme view into debug mode, then start debugging. Aggregated failures
 * are mapped to OnlineDebuggingException. While debugging, OnlineDebugModeMouseActionService
 * restyles element pins and lets a left click on an input pin open an edit dialog. The entered
 * value is stored in the debug-value repository as fixed or waiting, and the pin style and a
 * domain event follow. The file also holds a non-empty string validation attribute and a
 * specification that tests whether a pin shape lies fully inside the visible client area.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using AQteck.OnlineDebugOpenHost;
using AQteck.OnlineDebugOpenHost.Commands;
using AQteck.TransportLevel;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Owen.Compiling;
using Owen.Compiling.OnlineDebugging;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.Macros;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.Simulation;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.DomainLayer.Helper;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.OnlineDebugging;
using ProgramRelayFBD.DomainLayer.OnlineDebugging.Events;
using ProgramRelayFBD.DomainLayer.Simulation;
using ProgramRelayFBD.InfrastructureLayer.OnlineDebugging;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    public sealed class OnlineDebuggingService
    {
        private readonly ITaskLauncher _compilationTaskLauncher;
        public OnlineDebuggingService(ITaskLauncher compilationTaskLauncher) =>
            _compilationTaskLauncher = compilationTaskLauncher;

        /// <summary>
        /// The work and the cancellation source both go to the launcher. The disabled mode and its
        /// ModbusSerialPort are created inside the lambda, so each run opens a new port object from
        /// the device's serial port and address. The run's token is taken from that same source.
        /// </summary>
        public async Task EnableOnlineDebugMode(IOnlineDebuggingSchemeView debuggingSchemeView,
            DebuggingSettingsViewModel debugSettingsViewModel,
            IDomainEventHandler<StFunctionBuildingStartedEvent> stFunctionBuildingEventHandler,
            Device device, CancellationTokenSource cancellation) =>
            await _compilationTaskLauncher.CancelPreviousTaskAndRunNext(() => EnableOnlineDebugModeAsync(
                    new DisabledOnlineDebugMode(new ModbusSerialPort(device.SerialPort, device.AddressDevice)),
                    debuggingSchemeView, debugSettingsViewModel, stFunctionBuildingEventHandler, cancellation.Token),
                cancellation).WithAggregatedExceptions();

        /// <summary>
        /// Throws ArgumentNullException for a null view; otherwise the view itself leaves debug
        /// mode.
        /// </summary>
        public void DisableOnlineDebugMode(IOnlineDebuggingSchemeView debuggingSchemeView) => 
            (debuggingSchemeView ?? throw new ArgumentNullException(nameof(debuggingSchemeView))).DisableOnlineDebuggingMode();

        /// <summary>
        /// The steps must stay in order. Verify needs the built program, the view must be enabled
        /// with the verified mode before StartDebugMode runs, and each await goes through
        /// WithAggregatedExceptions so failures reach the catch as AggregateException. The null
        /// check sits outside the try, so ArgumentNullException escapes unwrapped.
        /// </summary>
        private static async Task EnableOnlineDebugModeAsync(DisabledOnlineDebugMode disabledOnlineDebugMode,
            IOnlineDebuggingSchemeView debuggingSchemeView, DebuggingSettingsViewModel debugSettingsViewModel,
            IDomainEventHandler<StFunctionBuildingStartedEvent> stFunctionBuildingEventHandler,
            CancellationToken cancellationToken)
        {
            if (debuggingSchemeView == null)
            {
                throw new ArgumentNullException(nameof(debuggingSchemeView));
            }

            try
            {
                var programItem = await debuggingSchemeView.CreateUserPrograms(cancellationToken).WithAggregatedExceptions();
                var allowedOnlineDebugMode = await disabledOnlineDebugMode
                    .Verify(debuggingSchemeView, programItem, cancellationToken).WithAggregatedExceptions();
                debuggingSchemeView.EnableOnlineDebuggingMode(programItem, allowedOnlineDebugMode, debugSettingsViewModel,
                    stFunctionBuildingEventHandler);
                await allowedOnlineDebugMode.StartDebugMode(cancellationToken).WithAggregatedExceptions();
            }
            catch (AggregateException agg)
            {
                // Flatten plus GetBaseException reaches the innermost cause, however deeply tasks
                // nested it.
                var rootException = agg.Flatten().GetBaseException();
                switch (rootException)
                {
                    case CompilerException compilerEx:
                        // Compiler failures are reported with the localized compilation message,
                        // keeping the compiler exception as inner.
                        throw new OnlineDebuggingException(Resources.OnlineDebug_CompilationWasUnsuccessful, compilerEx);
                    case DebugCommandException _:
                        // A bare throw rethrows the caught AggregateException, not the root
                        // exception. The same holds for the default branch.
                        throw;
                    case InvalidResponseException _:
                    case UnauthorizedAccessException _:
                        // Response and port-access failures keep their own message but are wrapped
                        // so callers catch one exception type.
                        throw new OnlineDebuggingException(rootException.Message, rootException);
                    default:
                        throw;
                }
            }
        }
    }

    /// <summary>
    /// Fails validation when the value is null or its ToString is empty. A whitespace-only string
    /// such as " " passes.
    /// </summary>
    public sealed class StringNotEmptyValidationAttribute : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            return string.IsNullOrEmpty(value?.ToString())
                ? new ValidationResult(Resources.ValueCanNotEmpty)
                : ValidationResult.Success;
        }
    }

    /// <summary>
    /// Used as an element's mouse service while online debugging. Input pins route clicks to
    /// HandleMouseDown, while the element body and output pins get no click handling from here.
    /// Last entered values live in a private repository owned by this instance.
    /// </summary>
    public sealed class OnlineDebugModeMouseActionService : BaseMouseActionService, IElementMouseActionService
    {
        private readonly IChangeFbValueService _changeFbValue;
        private readonly DebugValueRepository _debugValueRepository;
        private readonly IElementRepository _elementRepository;
        private readonly LastEnteredValueRepository _lastValueRepository;
        private readonly SetPinShapeStyleService _setPinShapeStyleService;
        public OnlineDebugModeMouseActionService(DebugValueRepository debugValueRepository, IElementRepository elementRepository,
            IChangeFbValueService changeValueView, SetPinShapeStyleService setPinShapeStyleService)
        {
            _debugValueRepository = debugValueRepository;
            _elementRepository = elementRepository;
            _changeFbValue = changeValueView;
            _lastValueRepository = new LastEnteredValueRepository();
            _setPinShapeStyleService = setPinShapeStyleService;
        }

        /// <summary>
        /// Each style is cloned, changed and assigned back rather than edited in place. The element
        /// gets a default cursor and an empty mouse service. Input pins get an arrow cursor, black
        /// text and this service. Output pins only turn dim gray and keep their mouse service.
        /// </summary>
        public void InitializeElement(Element element)
        {
            var objectStyle = CloneElementStyle(((NStyleableElement)element).Style);
            objectStyle.InteractivityStyle.Cursor.Type = CursorType.Default;
            ((NStyleableElement)element).Style = objectStyle;

            element.MouseActionService = EmptyMouseActionService.Instance;
            foreach (var inputShape in element.InputsValueShapes)
            {
                var pinValueShapeStyle = CloneElementStyle(((NStyleableElement)inputShape).Style);
                pinValueShapeStyle.InteractivityStyle.Cursor.Type = CursorType.Arrow;
                pinValueShapeStyle.TextStyle.FillStyle = new NColorFillStyle(System.Drawing.Color.Black);
                ((NStyleableElement)inputShape).Style = pinValueShapeStyle;

                inputShape.MouseActionService = this;
            }

            foreach (var outputShape in element.OutputValueShapes)
            {
                var styleClone = CloneElementStyle(((NStyleableElement)outputShape).Style);
                styleClone.TextStyle.FillStyle = new NColorFillStyle(System.Drawing.Color.DimGray);
                ((NStyleableElement)outputShape).Style = styleClone;
            }
        }

        /// <summary>
        ///     double click on the element was cancelled
        /// </summary>
        public void HandleDoubleClick(Element element, INView drawingView) { }

        /// <summary>
        /// Only left clicks count. The hit node or one of its parents must be a ShapeValue, and
        /// SingleOrDefault throws if more than one is found.
        /// </summary>
        public void HandleMouseDown(NMouseEventArgs args)
        {
            if (args.Button != MouseButtons.Left)
            {
                return;
            }

            var pinShape = args.HitNode.GetSelfAndParentNodes().OfType<ShapeValue>().SingleOrDefault();
            if (pinShape == null)
            {
                return;
            }

            var valueType = pinShape.TypeValue;
            // A pin with no stored debug value starts as DebugValue.Empty, whose Fixed flag seeds
            // the dialog.
            var preferredValueType = this._debugValueRepository.GetByPinShape(pinShape) ?? DebugValue.Empty;
            var element = this._elementRepository.FindByUniqueId(pinShape.ElementId);
            var editViewModel =
                FbValueViewModel.FromVariable(GetPreferredValue(pinShape, valueType), valueType, element);
            editViewModel.Fixed = preferredValueType.Fixed;
            // A cancelled dialog leaves the repository, pin and view untouched, with no refresh.
            if (this._changeFbValue.ShowView(editViewModel, args.View as IWin32Window) != DialogResult.OK)
            {
                return;
            }

            // This branch runs only when a fixed value is being unfixed. The pin is unfrozen
            // before its new value is set, and the entered value is not remembered as the last
            // value.
            if (ShouldRemoveFixedWriting(preferredValueType, editViewModel))
            {
                this._debugValueRepository.RemoveValue(pinShape);
                this._setPinShapeStyleService.SwitchToDefaultState(pinShape);
                pinShape.UnfreezeChangeValue();
                pinShape.SetNewValue(editViewModel.GetDebugValue(0, valueType).Value);
                DomainEvents.Raise(new FixDebugValueWasRemovedFromRepositoryEvent());
            }
            else
            {
                // The entered text is remembered per variable type as the default for the next
                // non-bool edit.
                this._lastValueRepository.Store(valueType, editViewModel.Value);

                var debugValue = editViewModel.GetDebugValue(0, valueType);
                this._debugValueRepository.Add(pinShape, debugValue);
                pinShape.SetNewValue(debugValue.Value);
                if (debugValue.Fixed)
                {
                    this._setPinShapeStyleService.SwitchToFixState(pinShape);
                }
                else
                {
                    this._setPinShapeStyleService.SwitchToWaitingState(pinShape);
                }

                // The value is set before freezing, in reverse of the removal branch.
                pinShape.FreezeChangeValue();
                DomainEvents.Raise(new DebugValueWasAddedToRepositoryEvent(pinShape));
            }

            // Only an NDrawingView is refreshed; any other view type ends the method here.
            var view = args.View as NDrawingView;
            if (view == null)
            {
                return;
            }

            view.Document.SmartRefreshAllViews();
        }

        /// <summary>
        /// Only a fixed to unfixed change counts. Fixed to fixed, or unfixed to either state, takes
        /// the add path and replaces the stored value.
        /// </summary>
        private static bool ShouldRemoveFixedWriting(DebugValue currentDebugValue, FbValueViewModel viewModel)
        {
            return currentDebugValue.Fixed && !viewModel.Fixed;
        }

        /// <summary>
        /// Bool pins default to the opposite of the shown value. Text "1" gives (1&amp;1)^1 = 0,
        /// "0" gives 1, "2" gives 1, and unparseable text gives 1. Other types use the last value
        /// entered for that type, or "0".
        /// </summary>
        private string GetPreferredValue(ShapeValue pinShape, VariableType valueType)
        {
            if (valueType == VariableType.Bool)
            {
                var isParsed = int.TryParse(pinShape.Text, out var value);
                return (isParsed ? (value & 1) ^ 1 : 1).ToString();
            }

            return this._lastValueRepository.Load(valueType) ?? "0";
        }
    }

    /// <summary>
    /// Tests shape visibility against a client rectangle captured at construction. Reset re-reads
    /// the rectangle after the view scrolls or resizes.
    /// </summary>
    public sealed class VisibleWindowSpecification : IVisibleElementSpecification
    {
        private readonly IOnlineDebuggingSchemeView _schemeView;
        private System.Drawing.Rectangle _clientRectangle;

        public VisibleWindowSpecification(IOnlineDebuggingSchemeView schemeView)
        {
            this._schemeView = schemeView;
            this._clientRectangle = schemeView.GetVisibleClientRectangle();
        }
        public void Reset() => this._clientRectangle = this._schemeView.GetVisibleClientRectangle();

        /// <summary>
        /// Rectangle.Contains(Rectangle) requires the whole bounds inside, so a partly visible pin
        /// does not count as visible.
        /// </summary>
        public bool IsSatisfied(IOnlineDebugPinShape simulationElementShape) =>
            this._clientRectangle.Contains(simulationElementShape.GetBounds());
    }
}
