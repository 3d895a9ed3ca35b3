/*
 * Holds editable copies of an algorithm's group, number and three-part version. The constructor
 * splits the model's dotted version into major, minor and build strings and registers one
 * validator per property. Each setter rejects null, calls Validate and raises a change
 * notification. OnOk writes the values back, rebuilding the version as major.minor.build. It
 * raises ProjectModifiedEvent only when the model's snapshot differs from the one taken at
 * construction.
 */
using System;
using System.Linq;
using System.Text;
using ProgramRelayFBD.MVP;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.DomainEvents;
using Owen;
using Owen.General;
using ProgramRelayFBD.DomainLayer.Entities;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.Presenters
{
    public sealed class AlgorithmPropertiesPresenter : BaseViewModelWithValidation
    {
        private readonly global::ProgramRelayFBD.DomainLayer.Entities.AlgorithmPropertiesModel _model;

        /// <summary>
        /// All five setters follow the same steps: null throws ArgumentNullException, then Validate
        /// runs for the new value, then it is stored and OnPropertyChanged is called.
        /// </summary>
        public string BuildVersion
        {
            get => _buildVersion;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                Validate(value);
                _buildVersion = value;
                OnPropertyChanged(nameof(BuildVersion));
            }
        }

        public string MinorVersion
        {
            get => _minorVersion;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                Validate(value);
                _minorVersion = value;
                OnPropertyChanged(nameof(MinorVersion));
            }
        }
        public string MajorVersion
        {
            get => _majorVersion;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                Validate(value);
                _majorVersion = value;
                OnPropertyChanged(nameof(MajorVersion));
            }
        }

        public string Number
        {
            get => _number;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                Validate(value);
                _number = value;
                OnPropertyChanged(nameof(Number));
            }
        }

        public string Group
        {
            get => _group;
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(nameof(value));
                }

                Validate(value);
                _group = value;
                OnPropertyChanged(nameof(Group));
            }
        }

        private string _buildVersion;

        private string _group;

        private string _majorVersion;

        private string _minorVersion;

        private string _number;

        /// <summary>
        /// Taken before any edit so OnOk can tell whether anything really changed.
        /// </summary>
        private readonly AlgorithmPropertiesSnapshot _beforeChangesSnapshot;

        public AlgorithmPropertiesPresenter(AlgorithmPropertiesModel model)
        {
            _model = model ?? throw new ArgumentNullException(nameof(model));
            // Group is copied as is and may stay null; Number falls back to "0".
            _group = model.Group;
            _number = model.Number ?? "0";
            // A null version splits into one empty part, so all three version fields become "0".
            var split = model.Version?.Split('.') ?? new[] { string.Empty };
            // Each part that is missing or not a valid uint becomes "0", and parsing drops leading
            // zeros: "1.x.03" gives major "1", minor "0" and build "3".
            _majorVersion = uint.TryParse(split.ElementAtOrDefault(0), out var majorResult) ? majorResult.ToString() : "0";
            _minorVersion = uint.TryParse(split.ElementAtOrDefault(1), out var minorResult) ? minorResult.ToString() : "0";
            _buildVersion = uint.TryParse(split.ElementAtOrDefault(2), out var buildResult) ? buildResult.ToString() : "0";

            _beforeChangesSnapshot = model.CreateSnapshot();

            AddValidator(nameof(Group), ValidateGroup);
            AddValidator(nameof(Number), ValidateNumber);
            // Major, minor and build share ValidateVersion, so all three accept the same 0 to 99
            // range.
            AddValidator(nameof(MajorVersion), ValidateVersion);
            AddValidator(nameof(MinorVersion), ValidateVersion);
            AddValidator(nameof(BuildVersion), ValidateVersion);
        }

        private static ValidationResult ValidateVersion(object o)
        {

            // Surrounding spaces are trimmed before parsing; " 7 " passes, while "100" and "-1"
            // fail.
            var result = int.TryParse(o.ToString().Trim(), out int res);
            if (!result || res < 0 || res > 99)
            {
                return new ValidationResult(false, Resources.HasWrittenWrongValue + " " + Environment.NewLine + Resources.HasWrittenWrongVersionValue);
            }

            return ValidationResult.Success;
        }

        private static ValidationResult ValidateNumber(object o)
        {
            var result = int.TryParse(o.ToString(), out int res);
            // The upper bound allows at most eight digits: 99999999 passes, 100000000 fails.
            if (!result || res > 99999999 || res < 0)
            {
                return new ValidationResult(false, Resources.HasWrittenWrongValue + " " + Environment.NewLine + Resources.AlgorithmNumberIsWrong);
            }

            return ValidationResult.Success;
        }

        private static ValidationResult ValidateGroup(object o)
        {
            var s = o.ToString();
            // Length is counted in UTF-16 chars; since only ASCII passes the next check, eight
            // chars also means eight bytes.
            if (s.Length > 8)
            {
                return new ValidationResult(false, Resources.TextContainsMore8Symbols);
            }

            try
            {
                // The exception fallback makes GetBytes throw on any char outside ASCII instead of
                // substituting it, so "AB-12" passes and a letter with an accent fails.
                var encoding = Encoding.GetEncoding("us-ascii", new EncoderExceptionFallback(), new DecoderExceptionFallback());
                encoding.GetBytes(s);
            }
            catch (EncoderFallbackException)
            {
                return new ValidationResult(false, Resources.HasWrittenWrongValue + " " + Environment.NewLine + Resources.GroupValidSymbols);
            }

            return ValidationResult.Success;
        }

        internal void OnOk()
        {
            _model.Group = Group;
            _model.Number = Number;
            // Major 1, minor 2 and build 0 are stored as "1.2.0".
            _model.Version = MajorVersion + "." + MinorVersion + "." + BuildVersion;

            // Equality of the two snapshots decides whether the project is marked modified;
            // writing back identical values raises no event.
            if (!Equals(_beforeChangesSnapshot , _model.CreateSnapshot()))
            {
                DomainEvents.Raise(new ProjectModifiedEvent());
            }
        }
    }
}
