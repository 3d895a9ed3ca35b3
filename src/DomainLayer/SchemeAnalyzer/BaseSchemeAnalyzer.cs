using Nevron.Diagram;
using Nevron.Dom;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Nevron.Collections;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer
{
    /// <summary>
    ///     Базовый класс для анализаторов.
    /// </summary>
    public abstract class BaseSchemeAnalyzer : BaseAnalyzer
    {
        #region Fields

        /// <summary>
        ///     Параметры конфигурации элементов.
        /// </summary>
        private readonly List<IConfigurationParameters> _configParameters;

        /// <summary>
        ///     Текущий документ.
        /// </summary>
        protected readonly DrawingDocument _projectDocument;

        /// <summary>
        ///     Компилятор.
        /// </summary>
        protected readonly Generator _generator;

        /// <summary>
        ///     Правило анализа.
        /// </summary>
        private readonly BaseRule _analysisRule;

        /// <summary>
        ///     Контекст синхронизации.
        /// </summary>
        protected readonly SynchronizationContext _syncContext;

        #endregion

        #region Ctor

        /// <summary>
        ///     Конструктор.
        /// </summary>
        /// <param name="projectDocument">Текущий документ.</param>
        /// <param name="generator">Компилятор.</param>
        /// <param name="analysisRule">Правило анализа.</param>
        /// <exception cref="InvalidOperationException">
        ///     Не действительна операция.
        /// </exception>
        internal BaseSchemeAnalyzer(DrawingDocument projectDocument, Generator generator, BaseRule analysisRule)
        {
            _projectDocument = projectDocument;
            _generator = generator;
            _analysisRule = analysisRule ?? BaseRule.Empty;

            // The analyzer must be created on a thread that has a synchronization context, such as
            // the UI thread; warnings are later posted through it from the worker thread.
            _syncContext = SynchronizationContext.Current ?? throw new InvalidOperationException();
            _configParameters = new List<IConfigurationParameters>();
        }

        #endregion

        #region Обязательные переопределения

        /// <summary>
        ///     Возвращает следующий элемент для переданного порта связи элемента.
        /// </summary>
        /// <param name="portNext">Порт связи элемента.</param>
        /// <returns></returns>
        protected abstract Element GetNextElement(PortConnection portNext);

        /// <summary>
        ///     Запускает процесс сборки программы.
        /// </summary>
        /// <param name="programAnalizer">Анализатор переменных.</param>
        /// <param name="callback">
        /// Действие, которое выполняется для каждого созданного элемента FBD программы в ходе ее синтеза.
        /// </param>
        /// <returns>Программа.</returns>
        public abstract Task<ProgramItem> CreateProgramAsync(IAnalizeVariableService programAnalizer, Action<Element> callback = null);

        #endregion

        #region Methods

        /// <summary>
        ///     Возвращает параметры конфигурации.
        /// </summary>
        /// <returns>Параметры конфигурации.</returns>
        internal IEnumerable<IConfigurationParameters> GetConfigParameters()
        {
            return _configParameters;
        }

        /// <summary>
        ///     Заполняет лист компонентов.
        /// </summary>
        /// <param name="program">Класс компилятора программы.</param>
        /// <param name="data">Класс компилятора данных для элементов.</param>
        /// <param name="cancellationToken">
        ///     Токен отмены операции.
        /// </param>
        /// <param name="callback">
        ///     Действие, которое выполняется для каждого созданного элемента FBD программы в ходе ее
        ///     синтеза.
        /// </param>
        protected void CreateListComponent(ProgramCode program, DataCompiler data, CancellationToken cancellationToken,
            Action<Element> callback = null)
        {
            // Only nodes that take part in ordering are walked from the root; every other node is
            // reached only through connections.
            var linkedElements = new NNodeList(_projectDocument.ActiveLayer.Nodes.OfType<IOrderSorting>().ToArray());
            //присоединение специальных листов к элементам
            data.AddToEndOfCycle(_projectDocument.GetVariableWritingElements());
            // Roots are processed in their set order, so the component list, and therefore the
            // program, is the same on every build.
            linkedElements.Sort(OrderComparer.Current);
            // Indexes are reset after the end-of-cycle elements are queued and before the first
            // element is walked.
            program.ResetVariableIndexCounter();
            foreach (INNode analysisNode in linkedElements)
            {
                CreateListComponent(program, analysisNode, new List<INNode>(), data, cancellationToken, callback);
            }
            // Post-cycle elements whose descriptors include any virtual variable are skipped;
            // elements without descriptors always pass.
            foreach (var element in GetPostCycleElements(data).Where(element =>
                !(element is IVariableDescriptorContainer container) || !container.GetVariableDescriptors().Cast<BaseVariableInfo>().Any(item => item.IsVirtual)))
            {
                CreateListComponent(program, element, new List<INNode>(), data, cancellationToken, callback);
            }
            // Variables collected during the walk are inserted only once every element has been
            // visited.
            data.CommitInsertingElementVariables();
        }

        /// <summary>
        ///     Возвращает элементы, которые требуют создания как в конкретном элементе.
        /// </summary>
        /// <param name="data">Класс компилятора данных для элементов.</param>
        /// <returns>Требуемые элементы.</returns>
        private static IEnumerable<Element> GetPostCycleElements(DataCompiler data)
        {
            // Processing an element may queue more end-of-cycle elements, so the queue is read
            // again until a pass finds it empty.
            while (true)
            {
                var notSortedElements = data.GetElementsFromEndOfCycle();
                if (!notSortedElements.Any())
                    break;
                foreach (var notSortedElement in notSortedElements)
                {
                    yield return notSortedElement;
                    // An element is removed only after the caller has processed it, because yield
                    // return hands control back first.
                    data.RemoveFromEndOfCycle(notSortedElement);
                }
            }
        }

        /// <summary>
        ///     Заполняет лист компонентов.
        /// </summary>
        /// <param name="program">Компилятор программы.</param>
        /// <param name="analysisNode">Текущий объект FBD.</param>
        /// <param name="routeNodes">
        ///     Перечень обработанных на данный момент узлов FBD схемы.
        /// </param>
        /// <param name="data">Класс компилятора данных для элементов.</param>
        /// <param name="cancellationToken">Токен отмены.</param>
        /// <param name="callback">
        ///     Действие, которое выполняется для каждого созданного элемента FBD программы в ходе ее
        ///     синтеза.
        /// </param>
        /// <exception cref="CompilerException">
        ///     Компилятор не определил тип элемента.
        /// </exception>
        protected void CreateListComponent(ProgramCode program, INNode analysisNode, ICollection<INNode> routeNodes,
            DataCompiler data, CancellationToken cancellationToken, Action<Element> callback = null)
        {
            // Cancellation is checked at every node, so a long recursive walk stops quickly.
            cancellationToken.ThrowIfCancellationRequested();
            Element siteElement = null;
            List<NPort> handledPorts = data.HandledPorts;
            Type nodeType = analysisNode.GetType();
            if (typeof(Element).IsAssignableFrom(nodeType))
            {
                siteElement = analysisNode as Element;
            }
            else if (nodeType == typeof(FeedBackConnector))
            {
                var feedBackConnector = (FeedBackConnector)analysisNode;

                var portForAnalize = feedBackConnector.GetOutputPort();
                siteElement = GetNextElement(portForAnalize);
                // The output state of a feedback connector holds the value computed on the
                // previous cycle; the input side gets its own temporary variable.
                PortState portAnalizeState = data.GetPortState(portForAnalize);
                var inputPort = feedBackConnector.GetInputPort();
                PortState inputPortState = data.GetPortState(inputPort);
                ElementVariable loadingVariable = inputPortState.TemporaryVariable ??
                                                  (inputPortState.TemporaryVariable =
                                                      data.CreateTemporaryVariableElement(inputPort.TypeLine));
                // No loading variable yet means this output has not been computed, so its store
                // variable is inserted after the next element.
                bool isOutPortNotCompute = portAnalizeState.LoadingVariable == null;
                bool handledPortRepeat = handledPorts.IndexOf(portForAnalize) >= 0;
                var elementCopiableVariables = GetCopiableVariables(portAnalizeState, portForAnalize, data,
                    loadingVariable.IndexVariable);
                if (isOutPortNotCompute)
                {
                    ElementVariable portVariable = portAnalizeState.StoreVariable;
                    data.AddInsertingElementVariables(siteElement, portVariable);
                    // A repeated port must not push a second copy of the value onto the stack.
                    portVariable.IsNotDuplicateStackValue = !handledPortRepeat;
                }
                elementCopiableVariables.AddToLinkedElementList(inputPort.ParentNode.ParentNode as Element);
                // The copy from output to input is done at the program end, so the feedback value
                // is delayed by one cycle.
                data.AddElementToProgramEnd(elementCopiableVariables);
                // A port already handled is not walked again; this stops endless recursion through
                // the loop.
                if (handledPortRepeat)
                    return;
                handledPorts.Add(portForAnalize);
                routeNodes.Add(portForAnalize);
            }
            if (siteElement == null)
                throw new CompilerException(Resources.CompilerCanNotDefineElementType);
            callback?.Invoke(siteElement);
            AddElementParameters(siteElement, _configParameters);
            // Each nested element gets a copy of the route, so sibling branches do not see each
            // other's nodes.
            foreach (INNode element in siteElement.GetElementsForAnalysis(data))
                CreateListComponent(program, element, routeNodes.ToList(), data, cancellationToken, callback);
            var analyzingInputPorts = siteElement.GetAnalyzingInputPorts(data).ToList();
            if (analyzingInputPorts.Count > 0)
            {
                foreach (PortConnection port in analyzingInputPorts)
                {
                    NPlug plugFromInputPort = GetPlugFromInputPort(port);
                    if (plugFromInputPort == null)
                    {
                        //смотрим 1 или 0 если собираем программу количество элементов равно расчетному и пина нет.
                        CreateListComponent(program, new ElementConstant(siteElement.DefaultValue), routeNodes, data,
                            cancellationToken, callback);
                        continue;
                    }
                    var connector = GetConnectorFromPlug(plugFromInputPort);
                    if (connector == null)
                        continue;
                    var routeNodesTemp = new List<INNode>(routeNodes) { connector };
                    NPlug plug = !Equals(connector.StartPlug, plugFromInputPort)
                        ? connector.StartPlug
                        : connector.EndPlug;
                    // A connector with a free end is removed from the drawing before the error is
                    // thrown; events are paused so the removal raises no change notifications.
                    if (IsConnectorBreak(plug))
                    {
                        ServiceStatus value = _projectDocument.EventSinkService.PauseEx();
                        _projectDocument.ActiveLayer.RemoveChild(connector);
                        _projectDocument.EventSinkService.ResumeEx(value);
                        throw new CompilerException(Resources.BreakConnectorFound, new[] { siteElement });
                    }
                    var portNext = plug.InwardPort as PortConnection;
                    if(connector is FeedBackConnector)
                    {
                        PortConnection inputPort = ((FeedBackConnector) connector).GetInputPort();
                        if(inputPort == null) throw new InvalidOperationException();
                        PortState portAnalizeState = data.GetPortState(inputPort);
                        ElementVariable loadingVariable = portAnalizeState.TemporaryVariable ??
                                                          (portAnalizeState.TemporaryVariable =
                                                              data.CreateTemporaryVariableElement(portNext.TypeLine == VariableType.Undefined
                                                                  ? port.TypeLine : portNext.TypeLine));
                        CreateListComponent(program, loadingVariable, routeNodesTemp, data, cancellationToken, callback);
                    }
                    else
                    {
                        Element nextElement = GetNextElement(portNext);
                        if (nextElement == null)
                            continue;
                        if (nextElement is MacroInput)
                        {
                            // The values are combined with a bitwise AND, so a macro input keeps
                            // its default of 1 only if the outer element's default is also 1.
                            nextElement.DefaultValue = Convert.ToInt32(nextElement.DefaultValue) &
                                                       Convert.ToInt32(siteElement.DefaultValue);
                        }
                        try
                        {
                            MarkIfConnectorIsCircular(connector, routeNodesTemp, portNext, siteElement);
                            routeNodesTemp.Add(portNext);
                            // A port already handled is not walked a second time; its stored value
                            // is loaded through a connection-point variable.
                            if (handledPorts.LastIndexOf(portNext) >= 0)
                            {
                                CreateListComponent(program,
                                    GetConnectionPointElement(nextElement, port, portNext, data),routeNodesTemp, data,
                                    cancellationToken, callback);
                            }
                            else
                            {
                                handledPorts.Add(portNext);
                                CreateListComponent(program, nextElement, routeNodesTemp, data, cancellationToken,
                                    callback);
                            }
                        }
                        catch (InternalDelayLineException)
                        {
                            // A delay-line error is ignored for top-level elements and passed on
                            // only from elements nested in a macro.
                            if (siteElement.GetRootElement() != null)
                                throw;
                        }
                    }
                }
            }
            // Elements are prepared after all their inputs are processed and before they are
            // listed, so outputs follow inputs in the list.
            if (siteElement is IPreBuilding preBuildingElement)
                preBuildingElement.PreBuilding();
            data.ListElements.Add(siteElement);
            // Elements are grouped by class name plus block type; for example, two elements of the
            // same class with different TypeFB values go into two lists.
            var listKey = siteElement.GetType().Name + siteElement.TypeFB;
            Dictionary<string, List<Element>> listTypes = data.ListTypes;
            if (!listTypes.TryGetValue(listKey, out List<Element> listElements))
            {
                listElements = new List<Element>();
                listTypes[listKey] = listElements;
            }
            listElements.Add(siteElement);
        }

        /// <summary>
        ///     Возвращает соединитель, содержащий переданую точку соединения.
        /// </summary>
        /// <param name="plug">Точка соединения.</param>
        /// <returns>Активный соединитель.</returns>
        private static NRoutableConnector GetConnectorFromPlug(INNode plug)
        {
            return plug.ParentNode.ParentNode as NRoutableConnector;
        }

        /// <summary>
        ///     Возвращает точку соединения на входе в элемент.
        /// </summary>
        /// <param name="port">Порт на входе в элемент FBD.</param>
        /// <returns>Первая найденная точка соединения.</returns>
        private static NPlug GetPlugFromInputPort(PortConnection port)
        {
            if (port.TypePort != PortType.Input)
                throw new InvalidOperationException();
            NNodeList pluglist = port.Plugs;
            if (pluglist == null)
                return null;
            // An input port accepts at most one connection; a second one makes the input
            // ambiguous.
            if (pluglist.Count > 1)
                throw new CompilerException(
                    string.Format(global::System.Globalization.CultureInfo.CurrentCulture, Resources.String144, port.Shape.ToString()));
            return pluglist.Cast<NPlug>().FirstOrDefault();
        }

        /// <summary>
        ///     Возвращает точку прикрепления элемента выравнивания.
        /// </summary>
        /// <param name="elemNext">Следующий элемент.</param>
        /// <param name="portFrom">Порт, выходящий из текущего элемента.</param>
        /// <param name="portTo">Порт, прикрепленный к входу следующего элемента.</param>
        /// <param name="data">Классы компилятора данных для элементов.</param>
        /// <returns>Точка прикрепления элемента выравнивания.</returns>
        private static Element GetConnectionPointElement(Element elemNext, PortConnection portFrom, PortConnection portTo,
            DataCompiler data)
        {
            //если не получаем подходящую переменную активируем 
            //добавить переменную на место потерянной

            if (data.GetVariables(portTo, portTo.TypeLine == VariableType.Undefined? portFrom.TypeLine: portTo.TypeLine, out ElementVariable variable,
            out ElementVariable newVariable))
            {
                data.AddInsertingElementVariables(elemNext, newVariable);
            }
            return variable;
        }

        /// <summary>
        ///     Помечает, некорректными связи, который должны иметь defaultvalue.
        /// </summary>
        /// <param name="connector">Связь.</param>
        /// <param name="routeNodes">List элементов.</param>
        /// <param name="portNext">Следующий порт.</param>
        /// <param name="fromElement">Элемент из которого вырастает данная связка.</param>
        private void MarkIfConnectorIsCircular(NStyleableElement connector, IEnumerable<INNode> routeNodes,
            NShapePoint portNext, Element fromElement)
        {
            // Feedback connectors are the intended way to close a loop, so they never raise this
            // warning.
            if (connector is FeedBackConnector)
                return;
            //Метод должен динамически определять замкнутые ли кривые связей и ставить default value при первом созданиии элемента
            List<INNode> nodes = routeNodes.ToList();
            // If the next port is already on the route, following it closes a cycle without a
            // delay line.
            int lastIndexOf = nodes.LastIndexOf(portNext);
            if (lastIndexOf < 0)
                return;
            // The warning is shown on the last connector of the cycle that lies in the project
            // document itself, not inside a macro.
            Connector foundConnector =
                nodes.Skip(lastIndexOf).OfType<Connector>().Reverse().FirstOrDefault(item => ReferenceEquals(item.Drawing, _projectDocument));
            if (foundConnector == null)
            {
                if (connector.Drawing is Macro && CheckElementIsChild(fromElement))
                    return;
            }
            else
            {
                if (foundConnector.Drawing is Macro && CheckElementIsChild(foundConnector.FromShape as Element))
                    return;
                connector = foundConnector;
            }
            // Highlighting touches the UI, so it is posted to the captured context instead of
            // being run on the worker thread.
            _syncContext.Post(a =>
            {
                _projectDocument.HighlightWarningElement(connector, Resources.ShouldSetDelayLine);
            }, null);
        }

        /// <summary>
        /// Проверяет находится ли элемент в макросе.
        /// </summary>
        /// <param name="fromElement">Элемент из которого вырастает данная связка.</param>
        /// <returns></returns>
        private bool CheckElementIsChild(Element fromElement)
        {
            // Callers pass the FromShape cast; a non-element shape becomes null and is rejected
            // here.
            if (fromElement == null) throw new ArgumentNullException(nameof(fromElement));
            Element rootElement = fromElement.GetRootElement();
            if (rootElement == null) return false;
            // The warning is shown on the containing macro, since the loop lies inside it.
            _syncContext.Post(a =>
            {
                _projectDocument.HighlightWarningElement(rootElement, Resources.ShouldSetDelayLine);
            }, null);
            return true;
        }

        /// <summary>
        ///     Проверяет, является ли данная связь разрывом.
        /// </summary>
        /// <param name="plug">Проверяемая связь.</param>
        private static bool IsConnectorBreak(NConnectionPoint plug)
        {
            // A missing plug and a plug not attached to any port are both treated as a broken
            // connector.
            return plug == null || plug.InwardPort == null;
        }

        /// <summary>
        ///     Записывает параметры элементов в список параметров.
        /// </summary>
        /// <param name="element">Элемент</param>
        /// <param name="configParameters">Параметры элементов</param>
        private static void AddElementParameters(Element element, IList<IConfigurationParameters> configParameters)
        {
            if (!(element is IConfigurationParameters parameters))
                return;
            // Each parameter set is kept once, even when its element is reached along several
            // routes.
            if (configParameters.IndexOf(parameters) < 0)
                configParameters.Add(parameters);
        }

        /// <summary>
        ///     Сбрасывает индексы переменных элементов в рабочей области.
        /// </summary>
        /// <param name="drawingDocument">Текущий документ.</param>
        protected static void ResetVariableIndexes(DrawingDocument drawingDocument)
        {
            foreach (BaseVariableInfo variable in drawingDocument.GetVariableDescriptors())
                BaseVariableInfo.ResetIndex(variable);
        }

        /// <summary>
        ///     Возвращает переменные, которые можно скопировать.
        /// </summary>
        /// <param name="portState">Состояние порта для обработки.</param>
        /// <param name="port">Порт.</param>
        /// <param name="dataCompiler">Класс компилятора данных для элементов.</param>
        /// <param name="destinationVariableIndex">Целевой индекс.</param>
        /// <returns>Перечень переменных.</returns>
        private static ElementThatCopyToVariableByIndex GetCopiableVariables(PortState portState,
            PortConnection port, DataCompiler dataCompiler, int destinationVariableIndex)
        {
            // The loading variable is created on first use and reused after that; the store
            // variable is built over the same index, so both refer to one register.
            ElementVariable loadingVariable = portState.LoadingVariable ??
                                              (portState.LoadingVariable =
                                                  dataCompiler.CreateTemporaryVariableElement(port.TypeLine));
            if (portState.StoreVariable == null)
                portState.StoreVariable = new ElementVariable(loadingVariable.IndexVariable,
                    loadingVariable.TypeVariable, FB.Register) {IsNotDuplicateStackValue = true,RouteObstacleType = RouteObstacleType.Box};
            return new ElementThatCopyToVariableByIndex(loadingVariable.IndexVariable, destinationVariableIndex);
        }

        #endregion
    }
}
