/*
 * Row model for one enum value: a number string that ListStringEditorPresenter keeps in sequence,
 * and a text value checked by data-annotation attributes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using ProgramRelayFBD.MVP;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    using Properties = ProgramRelayFBD.Properties.Resources;

    public sealed class ListStringItemViewModel : BaseViewModelWithDataAnnotation
    {
        private string _number;

        /// <summary>
        /// Both fields are stored directly, so initial values, including the null value of a newly
        /// added row, are not validated.
        /// </summary>
        public ListStringItemViewModel(string number, string value, IServiceProvider serviceProvider) :
            base(serviceProvider)
        {
            _number = number;
            _value = value;
        }

        public string Number
        {
            get { return _number; }
            // Equal input is ignored. Otherwise the old error is cleared and the value is stored
            // only if Validate accepts it. PropertyChanged fires in both cases, so a rejected edit
            // shows the kept value again.
            set
            {
                if (_number == value)
                {
                    return;
                }

                RemoveError(nameof(Number));
                if (Validate(value, nameof(Number)))
                {
                    _number = value;
                }
                OnPropertyChanged(nameof(Number));
            }
        }

        private string _value;

        /// <summary>
        /// Value must be non-empty, 1 to 252 characters long, and pass
        /// MappingParameterEnumValueValidator, which gets the code-page validator from the
        /// constructor's service provider.
        /// </summary>
        [Required(AllowEmptyStrings = false,
          ErrorMessageResourceType = typeof(Properties),
          ErrorMessageResourceName = nameof(Properties.StringValueContainsSpace))]
        [StringLength(252,
            MinimumLength = 1,
            ErrorMessageResourceType = typeof(Properties),
            ErrorMessageResourceName = nameof(Properties.VariableTable_EnumValueLengthRange))]
        [MappingParameterEnumValueValidator]
        public string Value
        {
            get => _value;
            // Follows the same steps as Number, with an invariant-culture comparison.
            set
            {
                if (string.Equals(_value, value, StringComparison.InvariantCulture))
                {
                    return;
                }

                RemoveError(nameof(Value));
                if (Validate(value, nameof(Value)))
                {
                    _value = value;
                }
                OnPropertyChanged(nameof(Value));
            }
        }
        /// <summary>
        /// Skips validation and raises no PropertyChanged.
        /// </summary>
        public void UpdateNumberWithoutValidation(string number)
        {
            _number = number;
        }

    }
}
