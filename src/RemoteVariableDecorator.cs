/*
 * Exposes a remote network variable as editable string and enum properties, with display names and
 * descriptions taken from resources. Each setter returns early when nothing changes, and where a
 * Changing event exists its subscribers may veto the new value. The setter then writes to the
 * wrapped variable model, raises the matching Changed event and sets IsModified; the base class
 * raises Modified on the first change. Changing the type can open a reference-editing dialog owned
 * by the given window. FilterByString extends the base search with the comment, register and bit
 * text.
 */
using Owen.ExternalInterfaces;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.Versioning;

using Owen.ProgrammableRelay;

using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Helper;

namespace ProgramRelayFBD;

[SupportedOSPlatform("windows")]
internal sealed class RemoteVariableDecorator : VariableInfoBaseDecorator
{
    /// <summary>
    /// This constant equals nameof(RegisterString). It is the name FilterByString records when the
    /// register text matches.
    /// </summary>
    internal const string RegisterProperty = "RegisterString";
    internal const string ReadFunctionProperty = "ReadFunction";
    internal const string WriteFunctionProperty = "WriteFunction";
    private readonly RemoteNetworkVariableInfo _variableInfo;
    private readonly IVariableReferenceService _variableReferenceService;

    private readonly IWin32Window _owner;
    public event EventHandler<CancelableEventArgs>? RegisterChanging;
    public event EventHandler<CancelableEventArgs>? BitChanging;
    public event EventHandler? TypeChanged;
    public event EventHandler? RegisterChanged;
    public event EventHandler? BitChanged;
    public event EventHandler? ReadFuncChanged;
    public event EventHandler? WriteFuncChanged;

    [Browsable(false)]
    public override BaseVariableInfo InfoVariable => _variableInfo;

    public string NameVariable
    {
        get => _variableInfo.VariableModel.Name;
        set
        {
            // The name is left unchanged when it equals the current one under a current-culture
            // comparison, when it is null or whitespace, or when a NameVariableChanging handler or
            // the subclass hook vetoes it. Only a real rename retitles elements through
            // OnNameVariableChanged.
            if (string.Equals(_variableInfo.VariableModel.Name, value, StringComparison.CurrentCulture) ||
                String.IsNullOrWhiteSpace(value) || !OnNameVariableChanging(value))
            {
                return;
            }

            _variableInfo.NameVariable = value;

            OnNameVariableChanged();

            IsModified = true;
        }
    }

    /// ReSharper disable once PropertyCanBeMadeInitOnly.Global
    public VariableType TypeVariable
    {
        get => _variableInfo.TypeVariable;
        set
        {
            // If the new type conflicts with existing references, the base helper lets the user
            // remove the blocking ones. The change is refused if any of them remain.
            if (!CanChangeVariableInfoType(value, _variableReferenceService, _owner))
            {
                return;
            }

            _variableInfo.TypeVariable = value;
            FireEvent(TypeChanged);
            IsModified = true;
        }
    }

    public Rs485ReadFunction ReadFunction
    {
        get => _variableInfo.VariableModel.ReadFunction;
        set
        {
            if (_variableInfo.VariableModel.ReadFunction == value)
            {
                return;
            }

            _variableInfo.VariableModel.ReadFunction = value;
            FireEvent(ReadFuncChanged);
            IsModified = true;
        }
    }

    public Rs485WriteFunction WriteFunction
    {
        get => _variableInfo.VariableModel.WriteFunction;
        set
        {
            if (_variableInfo.VariableModel.WriteFunction == value)
            {
                return;
            }

            _variableInfo.VariableModel.WriteFunction = value;
            FireEvent(WriteFuncChanged);
            IsModified = true;
        }
    }

    [MyDisplayName(nameof(Properties.Resources.String567))]
    [MyDescription(nameof(Properties.Resources.String583))]
    public string RegisterString
    {
        get => _variableInfo.VariableModel.Register.ToString(CultureInfo.CurrentCulture);
        set
        {
            var variableInfo = _variableInfo.VariableModel;

            // Handlers see the raw string before it is parsed, so they can veto text that is not a
            // number. Text that passes but is not a valid unsigned integer makes Convert.ToUInt32
            // throw, while null converts to 0.
            if (!FireEventParamChanging(value, RegisterChanging))
            {
                return;
            }

            var register = Convert.ToUInt32(value);

            // The comparison happens after parsing, so "007" for register 7 counts as no change
            // and raises nothing.
            if (register == variableInfo.Register)
            {
                return;
            }

            variableInfo.Register = register;

            FireEvent(RegisterChanged);

            IsModified = true;
        }
    }

    [MyDisplayName(nameof(Properties.Resources.String568))]
    [MyDescription(nameof(Properties.Resources.String584))]
    public string BitString
    {
        // A bit number applies only to DiscreteOut registers. For any other register type the
        // getter shows an empty string and the setter ignores input.
        get => (_variableInfo.VariableModel.Type == Rs485RegisterType.DiscreteOut
            ? _variableInfo.VariableModel.Bit.ToString(CultureInfo.InvariantCulture)
            : string.Empty);
        set
        {
            var variableInfo = _variableInfo.VariableModel;

            if (variableInfo.Type != Rs485RegisterType.DiscreteOut)
            {
                return;
            }

            if (!FireEventParamChanging(value, BitChanging))
            {
                return;
            }

            var bit = Convert.ToUInt32(value);

            if (variableInfo.Bit == bit)
            {
                return;
            }

            variableInfo.Bit = bit;

            FireEvent(BitChanged);

            IsModified = true;
        }
    }

    [MyDisplayName(nameof(Properties.Resources.String46))]
    public string? Comment
    {
        get => _variableInfo.Comment;
        set
        {
            // There is no equality check here. IsModified raises Modified only on the change from
            // false to true, so repeated edits signal once until the flag is cleared.
            _variableInfo.Comment = value;
            IsModified = true;
        }
    }

    public RemoteVariableDecorator(
        RemoteNetworkVariableInfo variableInfo,
        IVariableReferenceService variableReferenceService,
        IWin32Window owner)
    {
        _variableInfo = variableInfo;
        _variableReferenceService = variableReferenceService;
        _owner = owner;
    }

    private void FireEvent(EventHandler? eventHandler)
    {
        eventHandler?.Invoke(this, new EventArgs());
    }

    internal override bool FilterByString(string criteria)
    {
        // A variable without a name never matches, whatever the criteria.
        if (String.IsNullOrEmpty(InfoVariable.NameVariable))
        {
            return false;
        }

        // The base call clears earlier matches and tests the name and comment. This override then
        // records Comment, RegisterProperty or BitString for each one that matches; for example,
        // criteria "12" matches register 1200 and adds RegisterProperty.
        var result = base.FilterByString(criteria);

        var isComment = FilterValue(Comment, criteria);
        if (isComment)
        {
            _filteredByProperties.Add(nameof(Comment));
        }

        var isRegister = FilterValue(RegisterString, criteria);
        if (isRegister)
        {
            _filteredByProperties.Add(RegisterProperty);
        }

        var isBit = FilterValue(BitString, criteria);
        if (isBit)
        {
            _filteredByProperties.Add(nameof(BitString));
        }

        return result || isComment || isRegister || isBit;
    }

    private bool FireEventParamChanging(object newValue, EventHandler<CancelableEventArgs>? eventHandler)
    {
        // All handlers receive one shared args object, and the change is refused if Cancel is true
        // after they have all run. With no subscribers, every value is accepted.
        if (eventHandler is { })
        {
            var args = new CancelableEventArgs(newValue);
            eventHandler(this, args);
            if (args.Cancel)
            {
                return false;
            }
        }

        return true;
    }
}
