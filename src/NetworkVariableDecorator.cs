/*
 * Exposes a network variable to the variables grid and property editor as editable properties:
 * name, register, bit, default value, comment and type. Setters ignore unchanged or unusable
 * input, let subscribers veto through the Changing events or a domain event, write to the
 * NetworkVariableInfo, raise the matching Changed event and set IsModified. FilterByString matches
 * a search text against name, comment, register and bit and records which properties matched in
 * _filteredByProperties.
 */
using Owen.ExternalInterfaces;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ExternalInterfaces.TypeConverters;
using Owen.General;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Attributes;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.Properties;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    internal sealed class NetworkVariableDecorator : VariableInfoBaseDecorator
    {
        /// <summary>
        /// Name under which a register match is recorded; it equals the name of
        /// AddressRegisterString.
        /// </summary>
        internal const string RegisterProperty = "AddressRegisterString";

        public event EventHandler<CancelableEventArgs> RegisterChanging;
        public event EventHandler<CancelableEventArgs> BitChanging;
        public event EventHandler TypeChanged;
        public event EventHandler RegisterChanged;
        public event EventHandler BitChanged;

        private readonly NetworkVariableInfo _infoVariable;
        private readonly IVariableReferenceService _variableReferenceService;
        private readonly IWin32Window _owner;

        [Browsable(false)]
        public override BaseVariableInfo InfoVariable => _infoVariable;

        public string NameVariable
        {
            get => _infoVariable.VariableModel.Name;
            set
            {
                // Skipped when the name is unchanged under the current culture, blank, or refused
                // by OnNameVariableChanging.
                if (string.Equals(_infoVariable.VariableModel.Name, value, StringComparison.CurrentCulture) || string.IsNullOrWhiteSpace(value) || !OnNameVariableChanging(value))
                    return;

                _infoVariable.NameVariable = value;
                OnNameVariableChanged();
                IsModified = true;
            }
        }

        [MyDisplayName("String570")]
        [MyDescription("String583")]
        public string AddressRegisterString
        {
            get => _infoVariable.VariableModel.Register.ToString(CultureInfo.CurrentCulture);
            set
            {
                if (string.IsNullOrEmpty(value))
                    return;
                var info = _infoVariable.VariableModel;

                // Subscribers see the raw text before it is parsed, so they can cancel input that
                // Convert.ToUInt32 would otherwise reject with a FormatException or
                // OverflowException.
                if (!FireEventParamChanging(value, RegisterChanging))
                    return;

                uint register = Convert.ToUInt32(value);

                // Compared after parsing, so "007" for register 7 changes nothing and raises no
                // event.
                if (register == info.Register)
                    return;

                info.Register = register;
                FireEvent(RegisterChanged);
                IsModified = true;
            }
        }

        /// <summary>
        /// Hidden from property browsing, yet still searched by FilterByString.
        /// </summary>
        [MyDisplayName("String569")]
        [MyDescription("String584")]
        [Browsable(false)]
        public string AddressBitString
        {
            get
            {
                var info = _infoVariable.VariableModel;

                // Only coils carry a bit; for other types the text is empty and setting it is
                // ignored.
                if (info.Type != EModbusVariableType.Coil)
                    return string.Empty;

                return info.Bit.ToString(CultureInfo.CurrentCulture);
            }

            set
            {
                var info = _infoVariable.VariableModel;

                if (info.Type != EModbusVariableType.Coil)
                    return;

                if (!FireEventParamChanging(value, BitChanging))
                    return;

                uint bit = Convert.ToUInt32(value);

                if (bit == info.Bit)
                    return;

                info.Bit = bit;
                FireEvent(BitChanged);
                IsModified = true;
            }
        }

        public NetworkVariableDecorator(NetworkVariableInfo infoVariable, IVariableReferenceService variableReferenceService, IWin32Window owner)
        {
            _infoVariable = infoVariable;
            _variableReferenceService = variableReferenceService;
            _owner = owner;
        }

        [MyDisplayName("String260")]
        [BrowsableOfRetain]
        [DeviceBrowsable(ContainersVersion = 2)]
        public string DefaultValue
        {
            get
            {
                return _infoVariable.DefaultValue.Value.ToString();
            }
            set
            {
                object oldValue = _infoVariable.DefaultValue.Value;

                // When SetValue rejects the text an OverflowException is thrown whose message
                // includes the range of the value.
                if (!_infoVariable.DefaultValue.SetValue(value))
                    throw new OverflowException(Resources.String173 + "<br/><br/>" + string.Format(Resources.String331, ValuePropertyEx.GetRangeToString(_infoVariable.DefaultValue)));

                // The new value is already stored when the domain event is raised, so a handler
                // that cancels makes the old value be written back and IsModified stays unset.
                VariableDefaultValueChangedEvent e = new VariableDefaultValueChangedEvent(_infoVariable.DefaultValue.Value, _infoVariable.UniqueId);

                DomainEvents.Raise(e);

                if (e.Canceled)
                {
                    _infoVariable.DefaultValue.Value = oldValue;
                    return;
                }

                IsModified = true;
            }
        }

        [MyDisplayName("String46")]
        public string Comment
        {
            get { return _infoVariable.Comment; }
            set
            {
                // Unlike the other setters there is no equality check, so assigning the same text
                // still sets IsModified.
                _infoVariable.Comment = value;
                IsModified = true;
            }
        }

        /// <summary>
        /// Follows the ComponentModel ShouldSerialize pattern for Comment, so the value is reported
        /// as never needing to be serialized.
        /// </summary>
        private bool ShouldSerializeComment()
        {
            return false;
        }

        public VariableType TypeVariable
        {
            get { return _infoVariable.TypeVariable; }
            set
            {
                // Local is refused with an exception, while a change refused by
                // CanChangeVariableInfoType, given the reference service and owner window, returns
                // quietly.
                if (value == VariableType.Local)
                    throw new InvalidOperationException(Resources.String645);

                if (!CanChangeVariableInfoType(value, _variableReferenceService, _owner))
                    return;

                _infoVariable.TypeVariable = value;
                FireEvent(TypeChanged);
                IsModified = true;
            }
        }

        internal override bool FilterByString(string criteria)
        {
            // A variable without a name matches nothing, whatever its other fields hold.
            if (string.IsNullOrEmpty(InfoVariable.NameVariable))
                return false;

            // Each property is tested on its own rather than stopping at the first match, so every
            // matching property is recorded.
            bool filteredByName = base.FilterByString(criteria);

            bool filteredByComment = FilterValue(Comment, criteria);

            if (filteredByComment)
                _filteredByProperties.Add(nameof(Comment));

            bool filteredByRegister = FilterValue(AddressRegisterString, criteria);

            if (filteredByRegister)
                _filteredByProperties.Add(RegisterProperty);

            bool filteredByBit = FilterValue(AddressBitString, criteria);

            if (filteredByBit)
                _filteredByProperties.Add(nameof(AddressBitString));

            return filteredByName || filteredByComment || filteredByRegister || filteredByBit;
        }

        private void FireEvent(EventHandler eventHandler)
        {
            var handler = eventHandler;

            if (handler != null)
                handler(this, new EventArgs());
        }

        private bool FireEventParamChanging(object newValue, EventHandler<CancelableEventArgs> eventHandler)
        {
            // A single CancelableEventArgs is shared by all subscribers, so Cancel ends as the
            // last one left it; with no subscribers the change goes ahead.
            var handler = eventHandler;

            if (handler != null)
            {
                var e = new CancelableEventArgs(newValue);
                handler(this, e);

                return !e.Cancel;
            }

            return true;
        }
    }
}
