/*
 * Builds a macro from a selection of diagram nodes and returns the commands that replace the
 * selection with it. The stages run in order. AddVariables clones each used variable and adds
 * macro inputs and outputs for it. PasteNodes copies shapes and connectors into the macro and
 * records old-to-new ids. RestoreElementLinks re-points block links and variable descriptors to
 * the copies. CreateInputsOutputs turns connections that cross the selection border into macro
 * inputs and outputs. GetResultAsync returns the commands. Guards throw InvalidOperationException
 * when a stage's required state is missing, and some also throw when that stage already ran.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.General.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ValueObjects;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using System.Collections;

namespace ProgramRelayFBD.DomainLayer.Factories;

/// <summary>
/// One instance serves one conversion: the maps it fills are never cleared, and the guards reject a
/// repeated AddVariables, PasteNodes or CreateInputsOutputs.
/// </summary>
public class MacroFromNodesCommandsBuilder
{
    /// <summary>
    /// Horizontal gap used between layout columns, and passed on to AddExternalVariablesCommand.
    /// </summary>
    private const float XElementsMargin = 10f;
    /// <summary>
    /// Width reserved for the variable-block columns on each side of the pasted nodes.
    /// </summary>
    private const float VariableElementsBlockWidth = 50f;
    /// <summary>
    /// Maps original unique ids to clone unique ids, for elements and for their ports. PasteNodes
    /// fills it through CloneWithNewUniqueId, and every later lookup reads it with a Guid cast.
    /// </summary>
    private readonly Hashtable _elementMapDictionary = new();
    private readonly float _writeVariableBlockXCoord;
    private readonly float _nodeBlockXCoord;
    private readonly float _readVariableBlockXCoord;
    private readonly float _outputXCoord;
    private readonly NNodeList _nodes;
    private readonly Macro _macro;
    private readonly IInitializeElementService _initializeElementService;
    private readonly IProgressHost<int> _progress;
    private readonly NRectangleF _nodesBounds;
    /// <summary>
    /// Maps each original variable to its clone, and a clone to its primed intermediate copy when
    /// one is made, so a lookup can chain two steps.
    /// </summary>
    private Dictionary<BaseVariableInfo, BaseVariableInfo> _variableMapDictionary;
    /// <summary>
    /// Keys are ids of macro inputs and outputs created for variables; values are the original
    /// variables, handed to AddExternalVariablesCommand.
    /// </summary>
    private Dictionary<Guid, BaseVariableInfo> _externalVariableConnectionDictionary;
    /// <summary>
    /// Keys are ids of macro inputs and outputs created for border-crossing connections; values are
    /// the outer ports and connector factories to reconnect, handed to
    /// RestoreExternalConnectionsCommand.
    /// </summary>
    private Dictionary<Guid, IEnumerable<(IConnectorFactory factory, PortConnection innerPortConnection)>> _externalElementConnectionDictionary;

    public MacroFromNodesCommandsBuilder(NNodeList nodes, Macro macro, IInitializeElementService macroInstanceService, IProgressHost<int> progress)
    {
        _nodes = nodes;
        // Bounds are read once here; both the layout columns and the PasteNodes translation derive
        // from them.
        _nodesBounds = nodes.GetBounds();
        _macro = macro;
        _initializeElementService = macroInstanceService;
        _progress = progress;

        // размещаем так, чтобы слева поместились блоки входов, а справа было 10 пикселей отступа перед выходами
        _writeVariableBlockXCoord = 40f;
        // 40 + 50 + 10 puts the pasted nodes at x = 100.
        _nodeBlockXCoord = _writeVariableBlockXCoord + VariableElementsBlockWidth + XElementsMargin;
        // For a selection 200 wide: read column 100 + 200 + 10 + 50 - 10 = 350, outputs at 350 +
        // 20 = 370, macro width 370 + 30 = 400.
        _readVariableBlockXCoord = _nodeBlockXCoord + _nodesBounds.Width
            + XElementsMargin + VariableElementsBlockWidth - XElementsMargin;
        _outputXCoord = _readVariableBlockXCoord + XElementsMargin + XElementsMargin;
        _macro.Width = _outputXCoord + 30f;
    }

    internal MacroFromNodesCommandsBuilder AddVariables()
    {
        // Rejects a second call; the maps created below are filled only once.
        if (_variableMapDictionary != null || _externalVariableConnectionDictionary != null)
        {
            throw new InvalidOperationException();
        }

        _variableMapDictionary = new Dictionary<BaseVariableInfo, BaseVariableInfo>();
        _externalVariableConnectionDictionary = new Dictionary<Guid, BaseVariableInfo>();

        // Distinct variables of all selected containers, without the empty placeholder;
        // materialized so the progress total is known up front.
        var variables = GetVariables(_nodes).ToList();
        _progress.Reset(Resources.VariableCreation, variables.Count);

        foreach (var variable in variables)
        {
            _progress.Report(_progress.Value + 1);
            // The clone gets a new id but keeps the name; selected variable elements are later
            // re-pointed to it through the map added below.
            var papaVariable = CreateVariableCloneWithNewId(variable);
            _macro.AddVariableDescriptor(papaVariable);
            _variableMapDictionary.Add(variable, papaVariable);

            // Находим все ElementVariable, которые обозначают чтение переменной
            var readVariables = variable.GetReadVariables().ToList();
            // Если есть переменная, которая содержит чтение данной переменной - значит переменная является внешней для макро и нужно создать вход
            bool readsFromOutside = readVariables.Any(_nodes.Contains);

            // Находим все ElementVariable, которые обозначают запись переменной
            // Если ElementVariable, обозначающая запись переменной, является внешней для макро - записываем её во внешние переменные, т.е. это выход и чтения могут быть разрешены внеш. переменной или внутренней
            bool writesFromOutside = variable.WritingElement != null && _nodes.Contains(variable.WritingElement);

            // Если есть ссылка на переменную, отличная от '__чтение_из_документа', – значит переменная используется в программе
            bool hasReference = variable.GetReferences().Any(r => r is not VariableReferenceFromDocument);

            // Input case: some reading element is among the selected nodes and the writing element
            // is not, or there is none. The macro input carries the variable name and is wired to
            // a block for the clone.
            if (readsFromOutside && !writesFromOutside)
            {
                // Создаём для случая, когда есть только чтения переменной, внешней для макро
                // (Необходимо ли создавать связь, если нет ни записей, ни чтений. Недостижимая ситуация – если нет записей, то должно быть хотя бы одно чтение и наоборот)
                var macroInput = CreateInputVariableConnection(papaVariable, papaVariable.NameVariable);
                _externalVariableConnectionDictionary.Add(macroInput.UniqueId, variable);
            }
            else
            {
                // True when at least one reading element lies outside the selection.
                bool innerReadVariables = readVariables.Any(item => !_nodes.Contains(item));

                // Output case: the writer is selected and either no reader is selected, or no
                // reader lies outside and a program reference exists. Example: writer selected,
                // one reader selected, none outside, referenced in the program; the first test
                // fails, then (false || (true && true)) gives an output only.
                if (writesFromOutside && (!readsFromOutside || (!innerReadVariables && hasReference)))
                {
                    // создаём для случая, когда есть только записи переменной, внешней для макро
                    var macroOutput = CreateOutputVariableConnection(papaVariable);
                    _externalVariableConnectionDictionary.Add(macroOutput.UniqueId, variable);
                }
                else
                {
                    // Создаём переменную, которая будет записываться внутри переменной, чтение которой осуществляется снаружи 
                    if (hasReference)
                    {
                        // Remaining case: if the variable has a program reference, a copy named
                        // with an appended apostrophe (X becomes X') is chained after the clone in
                        // the variable map. A macro input named X writes the copy, and a macro
                        // output reads the clone. Without a program reference, nothing is created
                        // for the variable.
                        var intermediateVariable = CreateVariableCloneWithNewId(papaVariable, papaVariable.NameVariable + @"'");
                        _macro.AddVariableDescriptor(intermediateVariable);
                        _variableMapDictionary.Add(papaVariable, intermediateVariable);
                        var macroInput = CreateInputVariableConnection(intermediateVariable, papaVariable.NameVariable);
                        _externalVariableConnectionDictionary.Add(macroInput.UniqueId, variable);
                        var macroOutput = CreateOutputVariableConnection(papaVariable);
                        _externalVariableConnectionDictionary.Add(macroOutput.UniqueId, variable);
                    }
                }
            }
        }

        return this;
    }

    public async Task<MacroFromNodesCommandsBuilder> PasteNodes()
    {
        // Needs AddVariables to have run and the id map to be still empty, so pasting happens
        // once.
        if (_elementMapDictionary == null || _variableMapDictionary == null || _elementMapDictionary.Count > 0)
        {
            throw new InvalidOperationException();
        }

        // Moves the selection's left edge onto the nodes column and its top edge to y = 0. For
        // example, bounds at (300, 120) give a shift of (100 - 300, -120) = (-200, -120).
        var xTranslation = _nodeBlockXCoord - _nodesBounds.X;
        var yTranslation = -_nodesBounds.Y;

        var shapes = _nodes.OfType<NShape>().ToList();
        // These are connectors the selection reports as internal; connections to outside elements
        // are handled later by CreateInputsOutputs.
        var connectors = _nodes.GetInternalConnectors().OfType<Connector>().ToList();
        _progress.Reset(Resources.CopyingElementsToMacro, shapes.Count + connectors.Count);

        // Shapes are cloned before connectors, because MapConnectorPlugs looks up the cloned
        // parent elements and their ports in the layer.
        foreach (var shape in shapes)
        {
            _progress.Report(_progress.Value + 1);

            // Records original-to-clone ids, including port ids, in the shared map as it clones.
            NShape clone = (NShape)shape.CloneWithNewUniqueId(_elementMapDictionary);
            clone.Translate(xTranslation, yTranslation);
            _macro.ActiveLayer.AddChild(clone);

            // Отвязываем элементы от внешних для макро элементов
            var macroElementsGuidsList = shapes.Select(item => item.UniqueId).ToList();
            if (clone is Element element)
            {
                element.UnlinkFromAllElementsExcept(macroElementsGuidsList);
                // Awaited per element, so insertion hooks run one at a time in selection order.
                await element.OnInsertedElement(_initializeElementService);
            }
        }

        foreach (var connector in connectors)
        {
            _progress.Report(_progress.Value + 1);

            Connector clone = (Connector)connector.CloneWithNewUniqueId(_elementMapDictionary);
            clone.Translate(xTranslation, yTranslation);
            _macro.ActiveLayer.AddChild(clone);
            // Re-attaches the clone's ends to the cloned ports found through the id map, instead
            // of the original ports.
            MapConnectorPlugs(connector, clone, _elementMapDictionary, _macro.ActiveLayer);
        }

        return this;
    }

    /// <summary>
    /// Связывает связями элементы в соответствии с "родительскими" элементами
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public MacroFromNodesCommandsBuilder RestoreElementLinks()
    {
        // Needs the variable map from AddVariables; GetMappedElement below also needs the id map
        // that PasteNodes fills.
        if (_variableMapDictionary == null)
        {
            throw new InvalidOperationException();
        }

        // Blocks come from the macro layer, so they are clones. Variable elements come from the
        // original selection and are mapped to their clones below.
        var blocks = _macro.ActiveLayer.Nodes.OfType<ElementBlock>().ToList();
        var variableElements = _nodes.OfType<ElementVariable>().ToList();
        _progress.Reset(Resources.RestoreLinks, blocks.Count + variableElements.Count);

        // Связываем макро-блоки
        foreach (var macroBlock in blocks)
        {
            _progress.Report(_progress.Value + 1);
            // Each linked element is looked up in the id map and replaced by its clone; an element
            // with no entry makes GetMappedElement throw.
            var blockConnectedElements = macroBlock.GetLinkedElements().Select(GetMappedElement).ToList();

            macroBlock.UnlinkFromAllElements();
            // Only load blocks are re-linked: each one is cleared and given a direct reference to
            // this block, while other linked elements stay unlinked.
            foreach (var elementLoadFsBlock in blockConnectedElements.OfType<ElementLoadFB>())
            {
                if (elementLoadFsBlock.Property is not ElementLoadFB.PropertyElementLoadFB p)
                {
                    throw new InvalidOperationException();
                }

                elementLoadFsBlock.UnlinkFromAllElements();
                p.ReferenceToElement = macroBlock;
            }
        }

        // Связываем макро-переменные
        foreach (var variableElement in variableElements)
        {
            _progress.Report(_progress.Value + 1);
            var mappedElement = GetMappedElement(variableElement);

            // The first non-empty descriptor of the original decides which cloned variable the
            // copy gets; elements holding only the empty placeholder are skipped.
            var oldVariableInfo = variableElement.GetVariableDescriptors()
                .FirstOrDefault(v => !v.Equals(EmptyVariableInfo.Instance)) as BaseVariableInfo;

            if (oldVariableInfo == null)
            {
                continue;
            }

            // The indexer throws KeyNotFoundException for a variable that AddVariables did not
            // collect.
            var newVariableInfo = _variableMapDictionary[oldVariableInfo];

            // Only elements whose exact runtime type is ElementVariable follow the chain a second
            // step; derived types keep the clone. Example: X maps to clone X, which maps to X', so
            // a plain ElementVariable gets X'.
            if (mappedElement.GetType() == typeof(ElementVariable) && _variableMapDictionary.ContainsKey(newVariableInfo))
            {
                // Если хоть одна из двух прикрепленной переменных находится в clone-листе пакетного перебора, тогда заменяем ссылку на клона
                newVariableInfo = _variableMapDictionary[newVariableInfo];
            }

            // Links are cleared before the new descriptor is attached.
            mappedElement.UnlinkFromAllElements();
            mappedElement.SetVariableDescriptor(string.Empty, newVariableInfo); // Связываем с новой переменной
        }

        return this;
    }

    public MacroFromNodesCommandsBuilder CreateInputsOutputs()
    {
        // Runs once and after PasteNodes, since every input and output here is wired to cloned
        // ports through the id map.
        if (_externalElementConnectionDictionary != null || _elementMapDictionary == null)
        {
            throw new InvalidOperationException();
        }

        _externalElementConnectionDictionary = new Dictionary<Guid, IEnumerable<(IConnectorFactory factory, PortConnection innerPortConnection)>>();

        // Materialized once because it is filtered twice below.
        var externalConnectionsData = GetExternalConnectionsData(_nodes).ToList();
        // When the selected side is an input, connections are grouped by connector factory and
        // outer port, so one outer source feeding several selected inputs yields a single macro
        // input.
        var inputConnectionData = externalConnectionsData.Where(item => item.outerConnector.IsInputConnectionPoint())
            .GroupBy(item => (item.connector.GetConnectorFactory(), item.connectionPoint.GetConnection())).ToList();
        // Otherwise they are grouped by selected element and port, so one selected source feeding
        // several outer targets yields a single macro output.
        var outputConnectorData = externalConnectionsData.Where(item => !item.outerConnector.IsInputConnectionPoint())
            .GroupBy(item => (item.outerConnector.ConnectionElement, item.outerConnector.ConnectionPortId)).ToList();
        _progress.Reset(Resources.InputOutputCreation, inputConnectionData.Count + outputConnectorData.Count);

        // Inputs are created before outputs, and each is appended after those that AddVariables
        // made.
        CreateInputElements(inputConnectionData, _progress);
        CreateOutputElements(outputConnectorData, _progress);

        return this;
    }

    public async Task<ICollection<IReplaceLogicWithMacroCommand>> GetResultAsync()
    {
        // Needs both AddVariables and CreateInputsOutputs to have run.
        if (_externalElementConnectionDictionary == null || _externalVariableConnectionDictionary == null)
        {
            throw new InvalidOperationException();
        }

        await InitializeMacroElements(_progress, _initializeElementService);

        // The commands come in this order: remove the selection, add the external variables spaced
        // by the margin, restore the external connections.
        return new IReplaceLogicWithMacroCommand[]
            {
                new RemoveNodesCommand(_nodes),
                new AddExternalVariablesCommand(_externalVariableConnectionDictionary, XElementsMargin),
                new RestoreExternalConnectionsCommand(_externalElementConnectionDictionary)
            };
    }

    public async Task InitializeMacroElements(IProgressHost<int> progress, IInitializeElementService service)
    {
        // Takes macro elements from the original selection and finds each clone through the id
        // map.
        var macroElements = _nodes.OfType<ElementMacro>().ToList();
        progress.Reset(Resources.ElementInitialization, macroElements.Count);
        foreach (var macroElement in macroElements)
        {
            progress.Report(progress.Value + 1);
            var key = (Guid)_elementMapDictionary[macroElement.UniqueId];
            var newElement = (ElementMacro)_macro.ActiveLayer.GetChildFromUniqueId(key);
            await newElement.OnInsertedElement(service);
            // Copying comes after the insertion hook, so the original's property values are
            // applied last.
            newElement.CopyProperties(macroElement);
        }
    }

    /// <summary>
    /// Yields one tuple per connection from a selected element's port to an element outside the
    /// selection. Each tuple holds the selected element and port id, the outer element and port id,
    /// and the joining connector. Elements are visited top to bottom and then left to right, which
    /// sets the order of the created inputs and outputs.
    /// </summary>
    private static IEnumerable<(ConnectionPoint outerConnector, ConnectionPoint connectionPoint, NRoutableConnector connector)> GetExternalConnectionsData(NNodeList nodes)
    {
        foreach (var element in nodes.OfType<Element>().OrderBy(item => item.Location.Y).ThenBy(item => item.Location.X))
        {
            foreach (var innerPort in element.Ports.Nodes.OfType<PortConnection>())
            {
                var connections = innerPort.GetConnectedPort();

                foreach (var connection in connections)
                {
                    // A port's grandparent node is its element; ports not sitting on an Element
                    // give null and are skipped.
                    var p = connection.ParentNode.ParentNode as Element;
                    if (p is not null && !nodes.Contains(p))
                    {
                        yield return
                            (new ConnectionPoint(element, innerPort.UniqueId),
                            new ConnectionPoint(p, connection.UniqueId),
                            innerPort.GetConnector(connection));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each group gives one macro input, typed after the outer port's line type and named after the
    /// outer shape's variable if it has one.
    /// </summary>
    private void CreateInputElements(IEnumerable<IGrouping<(IConnectorFactory factory, PortConnection port), (ConnectionPoint outerConnector, ConnectionPoint connectionPoint, NRoutableConnector connector)>> inputConnectionData, IProgressHost<int> progress)
    {
        // Создаём макро-adapter для связи с внешним элементом
        foreach (var connectData in inputConnectionData)
        {
            progress.Report(progress.Value + 1);
            var variableType = connectData.Key.port.TypeLine;
            var title = GetTitleFromConnectedShape(connectData.Key.port.Shape);
            var macroInput = AddInput(variableType, title);
            var innerMacroInputPort = macroInput.Ports.Nodes.OfType<PortConnection>().First();
            // Stores the single outer port and factory so the restore command can join the outer
            // source to this macro input.
            _externalElementConnectionDictionary[macroInput.UniqueId] = new[] { connectData.Key };

            foreach (var connectionItem in connectData)
            {
                var innerElement = GetMappedElement(connectionItem.outerConnector.ConnectionElement);
                // The selected port id is translated to its clone id to find the destination port
                // on the cloned element.
                var innerDestinationPortGuid = (Guid)_elementMapDictionary[connectionItem.outerConnector.ConnectionPortId];
                var innerDestinationPort = (PortConnection)innerElement.Ports.GetChildFromUniqueId(innerDestinationPortGuid);
                _macro.Connect(innerMacroInputPort, innerDestinationPort, Connector.Factory);
            }
        }

        // Добавляем хотя бы какой-то входной порт
        if (!_macro.ActiveLayer.Nodes.OfType<MacroInput>().Any())
        {
            // If neither variables nor connections produced an input, a default-typed, unnamed one
            // is added.
            AddInput(default);
        }
    }

    /// <summary>
    /// Each group gives one macro output, fed by the cloned source port and stored with every outer
    /// port it must reach.
    /// </summary>
    private void CreateOutputElements(IEnumerable<IGrouping<(Element innerConnection, Guid innerPortGuid), (ConnectionPoint outerConnector, ConnectionPoint connectionPoint, NRoutableConnector connector)>> outputConnectionData, IProgressHost<int> progress)
    {
        // Создаём macrooutput
        foreach (var inconnectData in outputConnectionData)
        {
            progress.Report(progress.Value + 1);
            var innerConnectionElement = GetMappedElement(inconnectData.Key.innerConnection);
            // The key's port id is an original id, so it is translated before the lookup on the
            // cloned element.
            var innerPortGuid = (Guid)_elementMapDictionary[inconnectData.Key.innerPortGuid];
            var innerPort = (PortConnection)innerConnectionElement.Ports.GetChildFromUniqueId(innerPortGuid);

            // Берём имя подключенного к выходу элемента (единственной переменной)
            var elements = inconnectData
                .Select(item => item.connectionPoint)
                .Select(item => item.ConnectionElement)
                .Where(item => item is IVariableDescriptorContainer).ToList();
            // Named only when exactly one outer target holds variables; with zero or several such
            // targets, the output keeps its default name.
            string title = elements.Count == 1 ? GetTitleFromConnectedShape(elements.First()) : null;
            var macroOutput = AddOutput(innerPort.TypeLine, title);
            // All outputs share the column computed in the constructor; only y is kept from the
            // factory's placement.
            macroOutput.Location = new NPointF(_outputXCoord, macroOutput.Location.Y);
            _externalElementConnectionDictionary[macroOutput.UniqueId] = inconnectData
                .Select(tuple => (tuple.connector.GetConnectorFactory(), tuple.connectionPoint.GetConnection()));

            var macroOutputPort = macroOutput.Ports.Nodes.OfType<PortConnection>().First();

            // (сначала нужно связать после установки Location, т.к. там USEBYBEHAVIOUR и скинется ручная установка связи
            _macro.Connect(innerPort, macroOutputPort, Connector.Factory);
        }

        // Создаём выход если нет
        if (!_macro.ActiveLayer.Nodes.OfType<MacroOutput>().Any())
        {
            // Same fallback as for inputs, placed in the output column.
            var macroOutput = AddOutput(default);
            macroOutput.Location = new NPointF(_outputXCoord, macroOutput.Location.Y);
        }
    }

    /// <summary>
    /// Returns the name of the shape's first descriptor, or null when the shape holds no variables
    /// or is not a container.
    /// </summary>
    private static string GetTitleFromConnectedShape(INNode shape)
    {
        if (shape is not IVariableDescriptorContainer vdc)
        {
            return null;
        }

        var variableDescriptor = vdc.GetVariableDescriptors().FirstOrDefault();
        return variableDescriptor?.NameVariable;
    }

    private static IEnumerable<BaseVariableInfo> GetVariables(NNodeList nodes)
    {
        // Distinct collapses a variable used by several elements, so each is cloned once; the
        // empty placeholder is excluded by reference.
        return nodes.OfType<IVariableDescriptorContainer>()
            .SelectMany(c => c.GetVariableDescriptors()).OfType<BaseVariableInfo>()
            .Where(item => item != EmptyVariableInfo.Instance)
            .Distinct();
    }

    private static BaseVariableInfo CreateVariableCloneWithNewId(BaseVariableInfo variable, string name = null)
    {
        var newVariable = variable.CloneWithNewId();
        // A null name keeps the source name; AddVariables passes the apostrophe-suffixed name for
        // the intermediate copy.
        newVariable.NameVariable = name ?? variable.NameVariable;
        return newVariable;
    }

    private MacroInput CreateInputVariableConnection(BaseVariableInfo variable, string nameVariable)
    {
        var macroInput = AddInput(variable.TypeVariable, nameVariable);

        // The block goes in the left column, 2.5 below the input's y.
        NPointF newBlockLocation = new NPointF(_writeVariableBlockXCoord, macroInput.Location.Y + 2.5f);
        // The flag is true on the input side here and false on the output side in
        // CreateOutputVariableConnection.
        var variableElement = VariableElementFactory.Instance.CreateVariableElement(variable, true, newBlockLocation);
        _macro.ActiveLayer.AddChild(variableElement);
        variableElement.OnInsertedElement(_initializeElementService);

        var macroInputConnectionPort = macroInput.Ports.Nodes.OfType<PortConnection>().First();
        var variableElementPort = variableElement.Ports.Nodes.OfType<PortConnection>().First();
        _macro.Connect(macroInputConnectionPort, variableElementPort, Connector.Factory);

        return macroInput;
    }

    private MacroOutput CreateOutputVariableConnection(BaseVariableInfo variable)
    {
        var macroOutput = AddOutput(variable.TypeVariable, variable.NameVariable);

        // The block goes in the column between the pasted nodes and the outputs.
        NPointF newBlockLocation = new NPointF(_readVariableBlockXCoord, macroOutput.Location.Y + 2.5f);
        var variableElement = VariableElementFactory.Instance.CreateVariableElement(variable, false, newBlockLocation);
        _macro.ActiveLayer.AddChild(variableElement);
        variableElement.OnInsertedElement(_initializeElementService);

        // Задаём локацию выхода макро выше, т.к. в Connect() будет выполняться по умолчанию 
        // USEBYBEHAVIOR => к нему будет восстановлена позиция,
        // вычисляема правилом NPanelElementConnectRule
        macroOutput.Location = new NPointF(_outputXCoord, macroOutput.Location.Y);

        var macroOutputConnectionPort = macroOutput.Ports.Nodes.OfType<PortConnection>().First();
        var variableElementPort = variableElement.Ports.Nodes.OfType<PortConnection>().First();
        _macro.Connect(macroOutputConnectionPort, variableElementPort, Connector.Factory);

        return macroOutput;
    }

    /// <summary>
    /// Translates an original node to its clone in the macro layer and throws when the id was never
    /// cloned; the cast expects the clone to have the original's type.
    /// </summary>
    private T GetMappedElement<T>(T original)
        where T : INUniquelyIdentifiable
    {
        if (_elementMapDictionary == null || !_elementMapDictionary.ContainsKey(original.UniqueId))
        {
            throw new InvalidOperationException();
        }

        var key = (Guid)_elementMapDictionary[original.UniqueId];
        return (T)_macro.ActiveLayer.GetChildFromUniqueId(key);
    }

    private static void MapConnectorPlugs(Connector connector, Connector clone, IDictionary mapTable, INElementContainer container)
    {
        PortConnection inputPlugClone = GetMappedPort(connector.GetInputPort(), mapTable, container);
        PortConnection output = GetMappedPort(connector.GetOutputPort(), mapTable, container);
        // Connects the cloned connector between the two mapped ports.
        clone.ConnectTo(inputPlugClone, output);
    }

    private static PortConnection GetMappedPort(PortConnection connection, IDictionary mapTable, INElementContainer container)
    {
        PortConnection plugClone;
        // Finds the clone of the port's owning element, then the port on it whose id equals the
        // mapped port id; First throws if none matches.
        Guid parentCloneGuid = (Guid)mapTable[((Element)connection.ParentNode.ParentNode).UniqueId];
        var parentClone = (Element)container.GetChildFromUniqueId(parentCloneGuid);
        plugClone = parentClone.Ports.Nodes.OfType<PortConnection>()
            .First(p => p.UniqueId.Equals(mapTable[connection.UniqueId]));
        return plugClone;
    }

    /// <summary>
    /// InputsOutputsMacroFactory adds the element; the new input is taken to be the last MacroInput
    /// in the layer's node order.
    /// </summary>
    private MacroInput AddInput(VariableType type, string inputName = null)
    {
        InputsOutputsMacroFactory.AddInputOutput(_macro, true);
        var macroInput = _macro.ActiveLayer.Nodes.OfType<MacroInput>().Last();
        var property = (MacroInput.PropertyMacroInput)macroInput.Property;
        property.TypeInput = type;

        // A null or empty name leaves the name the factory gave.
        if (!string.IsNullOrEmpty(inputName))
        {
            property.NameInput = inputName;
        }

        return macroInput;
    }

    private MacroOutput AddOutput(VariableType type, string outputName = null)
    {
        InputsOutputsMacroFactory.AddInputOutput(_macro, false);
        // As in AddInput, the new output is taken to be the last MacroOutput in node order.
        var macroOutput = _macro.ActiveLayer.Nodes.OfType<MacroOutput>().Last();
        var property = (MacroOutput.PropertyMacroOutput)macroOutput.Property;
        property.TypeOutput = type;

        if (!string.IsNullOrEmpty(outputName))
        {
            property.NameOutput = outputName;
        }

        return macroOutput;
    }
}
