/*
 * Gathers the building elements of a program into three ordered lists: program begin, main body
 * and program end. GetAnalysisResult joins them in that order. Alongside these lists it keeps
 * per-port variable state, temporary variable indexes keyed by nested element path, and elements
 * that run at the end of the cycle. Variables queued with AddInsertingElementVariables stay out of
 * the main list until CommitInsertingElementVariables places them. Every new variable index is
 * drawn from the shared ProgramCode, so indexes stay unique across the program.
 */
using ProgramRelayFBD.Annotations;
using Nevron.Diagram;
using ProgramRelayFBD.DomainLayer;
using Owen.Compiling;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD;

/// <summary>
/// Transforms diagram elements into building one
/// </summary>
public sealed class DataCompiler {
  public DataCompiler(ProgramCode program) {
    _program = program;
    _endProgramElements = new List<IBuildingElement>();
    _beginProgramElements = new List<IBuildingElement>();
    _postCycleElements = new List<Element>();
    _removedFromEndOfCycleElements = new List<Element>();
    _readingVariables = new Dictionary<Element, ElementVariable>();
    _portStates = new Dictionary<PortConnection, PortState>();
    _temporaryVariableIndexes = new Dictionary<NestedElementPath, int>();
    }

  private readonly ProgramCode _program;

  /// <summary>
  /// The concatenation is lazy, so elements added to any of the three lists before enumeration
  /// still show up, in the order begin, main, end.
  /// </summary>
  internal IEnumerable<IBuildingElement> GetAnalysisResult() => _beginProgramElements.Concat(_listElements).Concat(_endProgramElements);

  internal void AddElementToProgramEnd(IBuildingElement element) {
    // The same element may be queued only once; a second add throws instead of emitting the
    // element twice.
    if (_endProgramElements.IndexOf(element) >= 0)
      throw new InvalidOperationException();

    _endProgramElements.Add(element);
    }

  internal IEnumerable<IBuildingElement> GetEndProgramElements() => _endProgramElements;

  internal void AddElementToProgramBegin(IBuildingElement element) {
    if (_beginProgramElements.IndexOf(element) >= 0)
      throw new InvalidOperationException();

    _beginProgramElements.Add(element);
    }

  internal IEnumerable<IBuildingElement> GetBeginProgramElements() => _beginProgramElements;
   
  /// <summary>
  /// Dictionary.Add throws if the key already has queued variables, so each element can queue its
  /// variables only once before commit.
  /// </summary>
  internal void AddInsertingElementVariables(Element key, params ElementVariable[] elementVaraibles)
    => _insertingVariables.Add(key, elementVaraibles.ToList());

  private readonly List<IBuildingElement> _listElements = new();
  internal List<IBuildingElement> ListElements => _listElements;

  private Dictionary<string, List<Element>> _listTypes;
  /// <summary>
  /// The dictionary is created on first access, so callers never see null.
  /// </summary>
  internal Dictionary<string, List<Element>> ListTypes => _listTypes ??= new();

  private List<NPort> _listPorts = new();
  internal List<NPort> HandledPorts {
    get => _listPorts;
    set => _listPorts = value;
    }

  private List<List<Guid>> _macroesAnalysis;
  public List<List<Guid>> HandledMacrosWithOrder => _macroesAnalysis ??= new();
  
  private List<NPort> _feedbackPorts;
  private readonly List<IBuildingElement> _endProgramElements;
  private readonly List<IBuildingElement> _beginProgramElements;
  private readonly List<Element> _postCycleElements;
  private readonly List<Element> _removedFromEndOfCycleElements;
  private readonly Dictionary<Element, ElementVariable> _readingVariables;
  internal Dictionary<Element, ElementVariable> ReadingVariables => _readingVariables;
  private readonly Dictionary<Element, List<ElementVariable>> _insertingVariables = new();
  private readonly Dictionary<PortConnection, PortState> _portStates;
  private readonly Dictionary<NestedElementPath, int> _temporaryVariableIndexes;

  internal int GetTemporaryVariableIndex(NestedElementPath elementPath) {
    // Returns -1 when no index was recorded for the path, which callers can read as "not yet
    // allocated".
    return _temporaryVariableIndexes.TryGetValue(elementPath, out int index) ? index : -1;
    }

  internal void AddTemporaryVariableIndex(NestedElementPath elementPath, int index) {
    // Adding the same path twice throws; check GetTemporaryVariableIndex first.
    _temporaryVariableIndexes.Add(elementPath, index);
    }

  internal void CommitInsertingElementVariables() {
    foreach (var pair in _insertingVariables) {
      // The variables go right after the key's last occurrence: a key at position 3 gets its
      // variables inserted from position 4. LastIndexOf runs again for each key, so shifts from
      // earlier inserts are taken into account.
      int indexOf = _listElements.LastIndexOf(pair.Key);
      if (indexOf < 0)
        throw new CompilerException(string.Format(Properties.Resources.String143, 1));
      _listElements.InsertRange(++indexOf, pair.Value);
      }
    }

  internal bool GetVariables(PortConnection port, VariableType variableType, out ElementVariable varLoad, out ElementVariable varStore, bool isNotDuplicateStackValue = false) {
    var portState = GetPortState(port);
    if (portState.LoadingVariable == null) {
      // On the first request for a port, a load variable (LD) is created with a fresh index. The
      // matching store variable (LDN) shares that index, so both refer to the same slot. The
      // method then returns true to signal a new allocation.
      ElementVariable temp = portState.LoadingVariable = new ElementVariable(_program.GetNextIndexVariable(), variableType, FB.LD) {RouteObstacleType = RouteObstacleType.None};
      varLoad = temp;
      ElementVariable storeVariable = portState.StoreVariable;
      // The store variable is assigned only when still null, because PortState throws if it is set
      // twice; isNotDuplicateStackValue therefore only takes effect when the store variable is
      // first created.
      if(portState.StoreVariable == null)
        storeVariable = portState.StoreVariable = new ElementVariable(temp.IndexVariable, temp.TypeVariable, FB.LDN) {IsNotDuplicateStackValue = isNotDuplicateStackValue, RouteObstacleType = RouteObstacleType.None};
      varStore = storeVariable;
      return true;
      }
    else {
      // Later calls for the same port reuse the existing load variable, get no store variable and
      // return false.
      varStore = null;
      varLoad = portState.LoadingVariable;
      System.Diagnostics.Trace.WriteLine($"ВЫДЕЛЯЕТСЯ переменная типа {varLoad.TypeVariable.ToString()}");
      return false;
      }
    }

  internal void AddToEndOfCycle(IEnumerable<Element> elements) {
    // Except drops elements already queued and duplicates within the input; the new ones are
    // appended sorted by Id after the existing ones.
    _postCycleElements.AddRange(elements.Except(_postCycleElements).OrderBy(item => item.Id));
    }

  internal void RemoveFromEndOfCycle(Element element) {
    if (_removedFromEndOfCycleElements.IndexOf(element) < 0)
      _removedFromEndOfCycleElements.Add(element);
    }

  internal IEnumerable<Element> GetElementsFromEndOfCycle() {
    // The removed list is checked when the result is enumerated, not when this method is called.
    return _postCycleElements.ToList().Where(element => _removedFromEndOfCycleElements.IndexOf(element) < 0);
    }

  [NotNull]
  internal PortState GetPortState(PortConnection port) {
    // Creates the state on first request, so the result is never null and each port keeps a single
    // state.
    if (_portStates.TryGetValue(port, out var portState))
      return portState;
    _portStates.Add(port, portState = new PortState());
    return portState;
    }

  /// <summary>
  /// Each call takes a new index and is not tied to any port, unlike GetVariables.
  /// </summary>
  internal ElementVariable CreateTemporaryVariableElement(VariableType variableType) => new(_program.GetNextIndexVariable(), variableType, FB.LD) {RouteObstacleType = RouteObstacleType.None};

  internal int ReserveVariableIndex() => _program.GetNextIndexVariable();

  internal BaseVariable GetVariableByVariableDescriptor(BaseVariableInfo variableInfo) {
    return variableInfo.GetRealVariable(_program);
    }
  }
