/*
 * Adapts an RS-485 network variable model to the document's variable type: name, type and comment
 * are read from and written to the wrapped model, and the group name is kept alongside it. A
 * snapshot stores the model's id and type. When the snapshot constructor sees a non-empty id, it
 * installs a placeholder model and raises a domain event so the reference can be resolved later.
 * GetRealVariable reserves a program variable index once per instance.
 */
using Owen.ExternalInterfaces.Domain;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;
using System;

namespace ProgramRelayFBD.Helper {

  #region NetworkVariableInfo

  /// <summary>
  /// Представляет данные переменной сетевого устройства.
  /// </summary>
  [Serializable]
  public sealed class RemoteNetworkVariableInfo : BaseVariableInfo, INetworkVariableInfo, IVariableValueRange, IVariableStyleName {

    #region Поля

    private readonly IRs485VariableInfo _variableModel;
    private string _groupName;

    #endregion

    #region Свойства

    public override bool IsRetain {get; set;}

    public override string Comment {
      get {return _variableModel.Comment;}
      set {
        // An equal comment under current-culture comparison changes nothing and raises no change
        // notification.
        if (String.Equals(_variableModel.Comment, value, StringComparison.CurrentCulture)) {
          return;
        }

        _variableModel.Comment = value;
        OnCommentChanged();
      }
    }

    public string GroupName {
      get {
        return _groupName;
      }
    }

    public override bool IsVirtual {
      get {return false;}
    }

    #endregion

    #region Методы

    protected override VariableType GetVariableType() {
      return _variableModel.Type;
    }

    protected override VariableTypeChangedEvent CreateTypeChangedEvent(VariableType newValue) {
      return null;
    }

    protected override void SetVariableType(VariableType variableType) {
      _variableModel.Type = variableType;
    }

    protected override void SetNameVariable(string value) {
      _variableModel.Name = value;
    }

    protected override string GetNameVariable() {
      return _variableModel.Name;
    }

    protected override VariableNameChangedEvent CreateNameChangedEvent() {
      return null;
    }

    public override BaseVariableInfo CloneWithNewId() {
      // The clone wraps a copy of the model and gets a new Guid from the base constructor. Its
      // model's VariableId is then set to the clone's UniqueId, so the two ids match.
      var variableInfo = new RemoteNetworkVariableInfo(_variableModel.Clone(), _groupName, _ownerUniqueId);

      variableInfo.VariableModel.VariableId = variableInfo.UniqueId;
      return variableInfo;
    }

    #endregion
    #region INetworkVariableInfo

    public IRs485VariableInfo VariableModel {
      get { return _variableModel; }
    }

    public NetworkVariableValuePointer GetValuePointer() {
      // The register and bit are cast to int; the register count comes from the model.
      return new NetworkVariableValuePointer((int) _variableModel.Register, (int) _variableModel.Bit, _variableModel.GetRegisterCount());
    }

    #endregion

    #region Конструкторы

    public RemoteNetworkVariableInfo(IRs485VariableInfo variableModel, string groupName, Guid ownerDocumentUniqueId) : base(Guid.NewGuid()) {
      _variableModel = variableModel;
      _ownerUniqueId = ownerDocumentUniqueId;
      _groupName = groupName;
    }

    internal RemoteNetworkVariableInfo(RemoteVariableSnapshot snapshot) : base(snapshot.NetworkVariableSnapshot.VariableSnapshot) {
      _groupName = snapshot.DeviceGroupName;

      // A non-empty model id installs the NotResolvedRs485VariableInfo placeholder and raises an
      // event carrying the id, the handle of the _variableModel field and this instance. An empty
      // id assigns no model here.
      if (snapshot.NetworkVariableSnapshot.VariableModelUId != default(Guid)) {
        _variableModel = NotResolvedRs485VariableInfo.Instance;
        DomainEvents.Raise(new DomainLayer.Events.ReferenceToRs485VariableDiscoveredEvent(snapshot.NetworkVariableSnapshot.VariableModelUId,
                                                                                          typeof(RemoteNetworkVariableInfo).GetFieldHandle("_variableModel"),
                                                                                          this));
      }

      // Brings the default value to the data type stored in the snapshot.
      _defaultValue.ConvertToNewType(snapshot.NetworkVariableSnapshot.DataType);
    }
    #endregion

    public RemoteVariableSnapshot CreateSnapshot() {
      // Stores the model's VariableId, which the snapshot constructor reads back as
      // VariableModelUId, together with the type and the group name.
      return new RemoteVariableSnapshot(new NetworkVariableSnapshot(CreateVariableSnapshot(), _variableModel.VariableId, _variableModel.Type), _groupName);
    }

    public override BaseVariable GetRealVariable(ProgramCode program) {
      // -1 means no index has been reserved yet. The first call takes the next index and creates
      // the variable with the generator's storage for remote inputs; later calls look that index
      // up.
      if (_indexVariable != -1) {
        return program.GetVariable(_indexVariable);
      }

      _indexVariable = program.GetNextIndexVariable();
      return program.CreateVariable(_indexVariable, _variableModel.Type, program.Generator.DetermineInputRemoteVariableStorage());
    }

    /// <summary>
    /// Number gives 65535 and Float gives Single.MaxValue, both converted to TResult, which throws
    /// OverflowException for a type that is too narrow. Any other type throws
    /// NotSupportedException.
    /// </summary>
    public TResult GetMaximumValue<TResult>() {
      switch (_variableModel.Type) {

      case VariableType.Number:
        return (TResult) Convert.ChangeType(UInt16.MaxValue, typeof (TResult));

      case VariableType.Float:
        return (TResult) Convert.ChangeType(Single.MaxValue, typeof (TResult));

      default:
        throw new NotSupportedException();
      }
    }

    public string GetVariableStyle() => "WHITE";

    public override string ToString() => String.Format(Properties.Resources.String549, _variableModel.Name, _variableModel.Register);
  }

  #endregion
}
