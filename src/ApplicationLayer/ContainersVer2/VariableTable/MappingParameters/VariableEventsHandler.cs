/*
 * Keeps a variable's mapping parameter consistent when the variable's type or default value
 * changes. On a type change it corrects the parameter's type, converts its minimum and maximum to
 * the new type, falls back to the type's own limits when a conversion fails, stores the result and
 * refreshes the presenter. On a default-value change it only validates: a value below the minimum
 * or above the maximum shows a warning and cancels the event. Variables without a mapping
 * parameter are ignored by both handlers.
 */
using System;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Events;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.VariableTable.MappingParameters;

public sealed class VariableEventsHandler : IDomainEventHandler<VariableTypeChangedEvent>,
                                            IDomainEventHandler<VariableDefaultValueChangedEvent>
{
    #region Fields

    private readonly IMappingParameterPresenter _presenter;
    private readonly IMappingParameterRepository _mappingParameterRepository;
    private readonly IShowingMessage _showingMessage;

    #endregion

    public VariableEventsHandler(IMappingParameterPresenter presenter,
                                 IMappingParameterRepository mappingParameterRepository,
                                 IShowingMessage showingMessage)
    {
        _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
        _mappingParameterRepository =
            mappingParameterRepository ?? throw new ArgumentNullException(nameof(mappingParameterRepository));
        _showingMessage = showingMessage;
    }

    public void Handle(VariableTypeChangedEvent @event)
    {
        var variableType = @event.NewValue;

        var parameter = _mappingParameterRepository.LoadByVariableUniqueId(@event.VariableInfoGuid);

        if(Equals(parameter, default))
        {
            return;
        }

        // The type is corrected first, and the limits are then converted to the new type.
        parameter.ChangeVariableTypeWithMappingTypeCorrection(variableType);

        if(!(parameter.MinValue is null))
        {
            // A limit that cannot be represented in the new type is replaced by that type's own
            // minimum; for example, -5 converted for Word overflows uint and falls back.
            parameter.MinValue = ConvertValueByVariableType(parameter.MinValue, variableType, out var mapped)
                                     ? mapped
                                     : MappingParameter.GetMinValueByDataType(variableType);
        }

        if(!(parameter.MaxValue is null))
        {
            parameter.MaxValue = ConvertValueByVariableType(parameter.MaxValue, variableType, out var mapped)
                                     ? mapped
                                     : MappingParameter.GetMaxValueByDataType(variableType);
        }

        _mappingParameterRepository.Store(@event.VariableInfoGuid, parameter);

        _presenter.UpdateMappingTypeCollection(variableType, @event.VariableInfoGuid);
        _presenter.UpdateViewModel(parameter, @event.VariableInfoGuid);
    }

    public void Handle(VariableDefaultValueChangedEvent ev)
    {
        var parameter = _mappingParameterRepository.LoadByVariableUniqueId(ev.VariableInfoUId);

        if(Equals(parameter, default))
        {
            return;
        }

        // The two limits are checked independently; Cancel only shows a message and marks the
        // event, so the maximum is still checked after a minimum failure.
        if(IsMinValueMoreDefault(ev.DefaultValue, parameter.MinValue))
        {
            Cancel(Resources.DefaultValueLessMinimum);
        }

        if(IsMaxValueLessDefault(ev.DefaultValue, parameter.MaxValue))
        {
            Cancel(Resources.DefaultValueMoreMaximum);
        }

        void Cancel(string message)
        {
            _showingMessage.ShowMessage(message, MessageBoxButtons.OK, OwenSystemImages.Exclamation, null, null);
            // The cancellation is recorded on the event object itself; the handler keeps no state
            // of its own.
            ev.Canceled = true;
        }
    }

    private static bool ConvertValueByVariableType(object value, VariableType variableType,
                                                   out object result)
    {
        Type GetTypeByVariableType(VariableType type)
        {
            // Word and LongWord both convert to uint and Float to float. Any other type throws
            // NotSupportedException inside the try, which the filter below does not catch, so it
            // reaches the caller.
            return type switch
                   {
                       VariableType.LongWord or VariableType.Word => typeof(uint),
                       VariableType.Float                         => typeof(float),
                       _                                          => throw new NotSupportedException()
                   };
        }

        try
        {
            result = Convert.ChangeType(value, GetTypeByVariableType(variableType));

            return true;
        }
        catch(Exception ex) when(ex is FormatException or OverflowException)
        {
        }

        result = default;

        return false;
    }

    private static bool IsMinValueMoreDefault(object defaultValue, object? min)
    {
        if(min is null)
        {
            return false;
        }

        // A default value that is not IComparable is never rejected.
        if(!(defaultValue is IComparable defaultValueInfo))
        {
            return false;
        }

        // A negative result means the default lies below the minimum, so a default of 3 against a
        // minimum of 5 cancels the change.
        return defaultValueInfo.CompareTo(min) < 0;
    }

    private static bool IsMaxValueLessDefault(object defaultValue, object? max)
    {
        if(max is null)
        {
            return false;
        }

        if(!(defaultValue is IComparable defaultValueInfo))
        {
            return false;
        }

        // A positive result means the default exceeds the maximum, so a default of 9 against a
        // maximum of 5 cancels the change.
        return defaultValueInfo.CompareTo(max) > 0;
    }
}
