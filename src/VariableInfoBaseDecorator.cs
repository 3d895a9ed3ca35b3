/*
 * Base for wrappers that present one BaseVariableInfo for editing and searching. It keeps an
 * unsaved-changes flag that raises Modified, and runs the rename steps: a veto through
 * NameVariableChanging and a subclass hook, then retitling elements and refreshing drawings. It
 * filters by the words the user typed and remembers which properties matched. Before a type change
 * or a retain setting, it can pass the variable to the reference service so the user can remove
 * conflicting references. As an IVariableDescriptorContainer it yields exactly its one variable
 * and refuses replacement.
 */
using System.ComponentModel;
using System.Runtime.Versioning;

using Owen.ExternalInterfaces;
using Owen.General;
using Owen.ProgrammableRelay;

using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD;

#region

[SupportedOSPlatform("windows")]

#endregion

/// <summary>
/// Декоратор для VariableInfo.
/// </summary>
[Serializable]
public abstract class VariableInfoBaseDecorator : IVariableDescriptorContainer
{
    /// <summary>
    /// The event backing fields are marked NonSerialized, so subscribers are not serialized along
    /// with this Serializable type.
    /// </summary>
    [field: NonSerialized]
    public event EventHandler? Modified;

    [field: NonSerialized]
    public event EventHandler<ActionEventArgs<string>>? NameVariableChanging;

    [field: NonSerialized]
    public event EventHandler? NameVariableChanged;

    [Browsable(false)]
    public abstract BaseVariableInfo InfoVariable { get; }

    private bool _isModified;

    [Browsable(false)]
    internal bool IsModified
    {
        get => _isModified;
        set
        {
            if (_isModified == value)
            {
                return;
            }

            _isModified = value;

            // Only the change to true raises Modified. Resetting to false is silent, so the next
            // edit raises it again.
            if (!value)
            {
                return;
            }

            Modified?.Invoke(this, EventArgs.Empty);
        }
    }
    
    /// <summary>
    /// Свойства, по которым в поиске производилась успешная фильтрация.
    /// </summary>
    protected readonly List<string> _filteredByProperties;

    protected VariableInfoBaseDecorator() => _filteredByProperties = new List<string>();

    /// <summary>
    /// Each InfoVariable is cast to TOut lazily during enumeration. A wrapper whose variable is not
    /// a TOut throws InvalidCastException when it is reached.
    /// </summary>
    internal static IEnumerable<TOut> GetInfoVariables<TIn, TOut>(IEnumerable<TIn> collection)
        where TIn : VariableInfoBaseDecorator where TOut : BaseVariableInfo =>
        collection.Select(item => (TOut)item.InfoVariable);

    internal IEnumerable<string> FilteredBy => _filteredByProperties;

    internal void ClearFiltrationProperties() => _filteredByProperties.Clear();

    /// <summary>
    /// В свйствах текущего объекта производитсья фильтрация строки.
    /// </summary>
    internal virtual bool FilterByString(string criteria)
    {
        // Clearing first means the list reflects only the current criteria. Blank criteria match
        // everything but record no property.
        _filteredByProperties.Clear();

        if (string.IsNullOrWhiteSpace(criteria))
        {
            return true;
        }

        var variableInfo = InfoVariable;
        var isName = variableInfo.NameVariable != null && FilterValue(variableInfo.NameVariable, criteria);
        var isComment = variableInfo.Comment != null && FilterValue(variableInfo.Comment, criteria);

        if (isName)
        {
            _filteredByProperties.Add(nameof(BaseVariableInfo.NameVariable));
        }

        if (isComment)
        {
            _filteredByProperties.Add(nameof(BaseVariableInfo.Comment));
        }

        return isName || isComment;
    }

    /// <summary>
    /// Фильтрация свойства.
    /// </summary>
    /// <param name="value"> Фильтруемое значение.</param>
    /// <param name="criteria"> Условие фильтрации.</param>
    /// <returns> True is success.</returns>
    protected bool FilterValue(string value, string criteria)
    {
        // Example: criteria "Pump  valve" splits into "pump" and "valve". The value "Main Valve 2"
        // lowercases to "main valve 2" and matches because it contains "valve"; any single word is
        // enough. An empty value never matches, and both sides are lowercased with the current UI
        // culture.
        if (string.IsNullOrEmpty(value) || string.IsNullOrWhiteSpace(criteria))
        {
            return false;
        }

        var criteriaArray =
            criteria.Trim().ToLower(System.Globalization.CultureInfo.CurrentUICulture).Split(new[] { ' ' },
                StringSplitOptions.RemoveEmptyEntries);

        var normalized = value.ToLower(System.Globalization.CultureInfo.CurrentUICulture);
        return criteriaArray.Any(part => normalized.Contains(part));
    }

    protected bool CanChangeVariableInfoType(
        VariableType newType,
        IVariableReferenceService variableReferenceService,
        IWin32Window owner)
    {
        if (variableReferenceService == null)
        {
            throw new ArgumentNullException(nameof(variableReferenceService));
        }

        var variableInfo = InfoVariable;

        // An EmptyVariableInfo refuses every type change and retain setting without asking the
        // user.
        if (variableInfo is EmptyVariableInfo)
        {
            return false;
        }

        if (variableInfo.CanChangeVariableType(newType))
        {
            return true;
        }

        // The predicate marks the descriptors that cannot accept the new type. The check runs
        // again afterwards because the user may keep some of them.
        variableReferenceService.Edit(variableInfo, Owen.ExternalInterfaces.Properties.Resources.RemoveSelectedReferences, owner,
            descriptor => !descriptor.CanChangeVariableType(newType));
        return variableInfo.CanChangeVariableType(newType);
    }

    protected bool CanSetRetain(IVariableReferenceService variableReferenceService, IWin32Window owner)
    {
        if (variableReferenceService == null)
        {
            throw new ArgumentNullException(nameof(variableReferenceService));
        }

        var variableInfo = InfoVariable;

        if (variableInfo is EmptyVariableInfo)
        {
            return false;
        }

        if (variableInfo.CanSetRetain())
        {
            return true;
        }

        // Same pattern as for type changes: references that do not support retain are offered for
        // removal, and the result depends on what remains.
        variableReferenceService.Edit(variableInfo, Owen.ExternalInterfaces.Properties.Resources.RemoveSelectedReferences, owner,
            descriptor => !descriptor.IsRetainSupported());
        return variableInfo.CanSetRetain();
    }

    #region Методы OnNameVariableChanged..., OnNameVariableChanging..., и т.п.

    protected bool OnNameVariableChanging(string name)
    {
        // External handlers get the first say. A cancel from any of them stops the rename before
        // the subclass hook runs.
        if (NameVariableChanging is { })
        {
            var args = new ActionEventArgs<string>(name);
            NameVariableChanging(this, args);
            if (args.Canceled)
            {
                return false;
            }
        }

        return OnNameVariableChangingPart(name);
    }

    protected virtual bool OnNameVariableChangingPart(string name) => true;

    protected void OnNameVariableChanged()
    {
        // Element titles are updated before NameVariableChanged is raised, so handlers already see
        // the renamed elements.
        OnNameVariableChangedPart();
        NameVariableChanged?.Invoke(this, EventArgs.Empty);
    }

    protected virtual void OnNameVariableChangedPart()
    {
        var variableInfo = InfoVariable;

        // The writing element, if present, is retitled along with every reading element. Each
        // distinct non-null drawing among them is refreshed once, not once per element.
        var readElements = new List<Element>(variableInfo.GetReadVariables());
        if (variableInfo.WritingElement != null)
        {
            readElements.Add(variableInfo.WritingElement);
        }

        var nameVariable = variableInfo.NameVariable;
        foreach (var element in readElements)
        {
            element.Title = nameVariable;
        }

        foreach (var drawing in readElements.Select(item => item.Drawing).Distinct().Where(item => item != null))
        {
            drawing.SmartRefreshAllViews();
        }
    }

    #endregion


    public IEnumerable<IVariableDescriptor> GetVariableDescriptors()
    {
        yield return InfoVariable;
    }

    /// <summary>
    /// Replacing the variable through the container interface is not supported and always throws.
    /// </summary>
    public void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
    {
        throw new NotSupportedException();
    }
}
