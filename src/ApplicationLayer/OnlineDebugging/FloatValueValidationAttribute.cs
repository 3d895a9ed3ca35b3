/*
 * Checks Value text for Float models only, trimming spaces first. It runs separator, minus, symbol
 * and range checks and joins their results with the Or extension.
 */
using ProgramRelayFBD.DomainLayer;
using System;
using System.ComponentModel.DataAnnotations;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;
using System.Linq;
using Owen.ExternalInterfaces;

namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    /// <summary>
    /// Представляет вариант перечисления атрибутов, которые управляют способом проверки корректности дробного числа вводимого пользователем.
    /// </summary>
    public sealed class FloatValueValidationAttribute : ValidationAttribute
    {
        /// <summary>
        /// Определяет, является ли ввод пользователем дробного числа допустимым.
        /// </summary>
        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            var model = validationContext.ObjectInstance as FbValueViewModel
                ?? throw new InvalidOperationException();

            if (model.ValueType != Owen.ProgrammableRelay.VariableType.Float)
            {
                return ValidationResult.Success;
            }

            // Trimming keeps leading and trailing spaces from counting as wrong symbols, and the
            // trimmed text is what the range check parses. The value must not be null.
            var valueString = value!.ToString()!.Trim();

            return
                CheckMoreOneSeparators(valueString)
                .Or(CheckMinusLocation(valueString))
                .Or(CheckByPermittedSymbols(valueString))
                .Or(CheckValueRange(valueString, model));
        }

        private static ValidationResult CheckMoreOneSeparators(string value)
        {
            // Comma and dot are counted together, so "1.2,3" fails.
            int countSeparators = value.ToCharArray().Count(item => item == ',' || item == '.');

            if (countSeparators <= 1)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(Owen.ExternalInterfaces.Properties.Resources.DiscoverSomeSeparators);
        }

        private static ValidationResult CheckMinusLocation(string value)
        {
            // LastIndexOf returns -1 with no minus and 0 for a leading one, and both pass. Both
            // "5-" and "--5" fail.
            var index = value.LastIndexOf('-');

            if (index <= 0)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(Owen.ExternalInterfaces.Properties.Resources.MinusMustBeAtFirst);
        }

        private static ValidationResult CheckByPermittedSymbols(string value)
        {
            // There is no exponent, plus sign or space, so "1e5" is rejected and the message lists
            // "e". Except yields distinct characters, so each wrong symbol is listed once.
            var allPermittedSymbols = new[]
            {
                '1',
                '2', 
                '3',
                '4',
                '5',
                '6', 
                '7', 
                '8', 
                '9', 
                '0',
                ',',
                '.',
                '-'
            };

            var wrongSymbolValues = value.ToCharArray().Except(allPermittedSymbols).ToList();

            if (wrongSymbolValues.Count > 0)
            {
                return new ValidationResult(string.Format(Owen.ExternalInterfaces.Properties.Resources.WrongSymbols, string.Join(",", wrongSymbolValues)));
            }
            
            return ValidationResult.Success;
        }

        /// <summary>
        /// The range check is delegated to the model's ContainsValue, and the exception message
        /// becomes the validation error.
        /// </summary>
        private static ValidationResult CheckValueRange(string value, FbValueViewModel viewModel)
        {
            try
            {
                viewModel.ContainsValue(value);
            }
            catch (Exception e)
            {
                return new ValidationResult(e.Message);
            }

            return ValidationResult.Success;
        }
    }
}
