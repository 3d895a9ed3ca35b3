/*
 * Backs a device picker: SelectDevicePresenter holds a filterable list of
 * DeviceDescriptionViewModel items and tracks the selected one. Each item wraps a device target
 * and reports whether it matches typed filter text. Setting FilterText reapplies each item's
 * Filter to the list. The constructor preselects the item whose Dev equals the connected device's
 * Dev, and otherwise falls back to the first item.
 */
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using Owen.SystemToolkit.BoundaryObjects;
using ProgramRelayFBD.InfrastructureLayer.Details;
using ProgramRelayFBD.MVP;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using ProgramRelayFBD.DomainLayer;

namespace ProgramRelayFBD.ApplicationLayer.DeviceSelection
{
    internal sealed class SelectDevicePresenter : BaseViewModel
    {
        DeviceDescriptionViewModel _descriptionSelected;
        readonly List<DeviceDescription> _deviceDescriptions;
        string _filterText;
        readonly SourceList<DeviceDescriptionViewModel> _devicesSource;
        /// <summary>
        /// Reads the selection field directly. The constructor always leaves it set; if the list is
        /// empty, construction has already thrown.
        /// </summary>
        public Image DeviceImage
        {
            get
            {
                return _descriptionSelected.Image;
            }
        }
        public string FilterText
        {
            get
            {
                return _filterText;
            }
            set
            {
                // Unchanged text returns early, so the list is not filtered again.
                if (string.Equals(_filterText, value, StringComparison.CurrentCulture))
                    return;
                _filterText = value;
                _devicesSource.Filter(d => d.Filter(value));
                OnPropertyChanged(nameof(CanClearFilter));
            }
        }

        public bool CanClearFilter
        {
            get
            {
                return !string.IsNullOrWhiteSpace(_filterText);
            }
        }

        public DeviceDescriptionViewModel SelectedDescription
        {
            get
            {
                return _descriptionSelected ?? DeviceDescriptionViewModel.Empty;
            }
            set
            {
                // A null value, including a failed lookup in the constructor, falls back to the
                // first list item. First throws InvalidOperationException when the list is empty.
                _descriptionSelected = value ?? _devicesSource.First();
                OnPropertyChanged(() => SelectedDescription);
            }
        }

        public SourceList<DeviceDescriptionViewModel> DevicesSource
        {
            get
            {
                return _devicesSource;
            }
        }

        public SelectDevicePresenter(IEnumerable<DeviceDescriptionViewModel> deviceDescriptionViewModels, string connectedDeviceDev)
        {
            _devicesSource = new SourceList<DeviceDescriptionViewModel>(deviceDescriptionViewModels);
            // Dev values are compared with invariant culture. When nothing matches, FirstOrDefault
            // yields null, and the setter turns that into the first item.
            SelectedDescription = _devicesSource.FirstOrDefault(d => string.Equals(d.Descriptor.Dev, connectedDeviceDev, StringComparison.InvariantCulture));
        }
    }

    public sealed class DeviceDescriptionViewModel
    {
        readonly DeviceDescription _descriptor;
        readonly string _filterableName;
        readonly IDeviceTarget _target;
        /// <summary>
        /// Rejects a null target, then caches the descriptor and image once. The filterable name is
        /// computed last because Name reads the descriptor.
        /// </summary>
        public DeviceDescriptionViewModel(IDeviceTarget deviceTarget)
        {
            _target = deviceTarget ?? throw new ArgumentNullException("deviceTarget");
            _descriptor = deviceTarget.GetDeviceDescription();
            Image = deviceTarget.Image;
            _filterableName = ToFilterableName(Name);
        }
        [MultilingualDisplayName("Device")]
        public string Name
        {
            get
            {
                return _descriptor.Name;
            }
        }
        [MyDisplayName("Inputs")]
        public int Input
        {
            get
            {
                return _descriptor.InputDescriptions.Count;
            }
        }
        [MyDisplayName("Outputs")]
        public int Output
        {
            get
            {
                return _descriptor.OutputDescriptions.Count;
            }
        }
        [System.ComponentModel.Browsable(false)]
        public Image Image
        {
            get;
        }
        [System.ComponentModel.Browsable(false)]
        public DeviceDescription Descriptor
        {
            get
            {
                return _descriptor;
            }
        }

        /// <summary>
        /// Both the stored name and the criteria are lowercased and reduced to a-z, а-я and digits
        /// before matching. Regex.Match succeeds on a match anywhere in the name, so "abc-12"
        /// matches the criteria "12". Empty criteria give an empty pattern, which matches every
        /// item.
        /// </summary>
        public bool Filter(string criteria)
        {
            var phrase = ToFilterableName(criteria);
            return System.Text.RegularExpressions.Regex.Match(_filterableName, RegexFilter(phrase)).Success;
        }

        /// <summary>
        /// Each digit and the letters р and к become a character class that also accepts a comma,
        /// Latin x or Cyrillic х, and other characters are copied unchanged; for example "24"
        /// becomes "[2,xх][4,xх]". The input has already passed through ToFilterableName, so it
        /// holds no other regex metacharacters.
        /// </summary>
        static string RegexFilter(string criteria)
        {
            var builder = new System.Text.StringBuilder();
            foreach (var c in criteria.ToCharArray())
                if (char.IsDigit(c) || c == 'р' || c == 'к')
                    builder.Append($"[{c},xх]");
                else
                    builder.Append(c);
            return builder.ToString();
        }

        /// <summary>
        /// Identity is the name plus the descriptor Id. GetHashCode combines the same two values,
        /// so equal items hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as DeviceDescriptionViewModel;
            return other != null && other.Name == this.Name && other._descriptor.Id == this._descriptor.Id;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode() ^ _descriptor.Id.GetHashCode();
        }

        static string ToFilterableName(string value)
        {
            return System.Text.RegularExpressions.Regex.Replace(value.ToLower(), "[^a-zа-я0-9]+", "");
        }

        /// <summary>
        /// Shared placeholder returned by SelectedDescription while the selection field is null. It
        /// wraps a description with an empty name.
        /// </summary>
        public static DeviceDescriptionViewModel Empty { get; } =
            new DeviceDescriptionViewModel(new DeviceTarget(new DeviceDescription() { Name = string.Empty }, null));
    }
}
