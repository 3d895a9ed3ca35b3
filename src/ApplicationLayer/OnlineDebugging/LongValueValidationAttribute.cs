/*
 * Checks Value text for Int, Byte and Word models: only digits are allowed, so a minus, separators
 * and spaces are all rejected, and the model's ContainsValue then checks the range. The two
 * results are joined with the Or extension.
 */
using ProgramRelayFBD.DomainLayer;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;


namespace ProgramRelayFBD.ApplicationLayer.OnlineDebugging
{
    /// <summary>
    /// Представляет вариант перечисления атрибутов, которые управляют способом проверки корректности целого числа вводимого пользователем.
    /// </summary>
    public sealed class LongValueValidationAttribute : ValidationAttribute
    {
        /// <summary>
        /// Определяет, является ли ввод пользователем целого числа допустимым.
        /// </summary>
        protected override ValidationResult IsValid(object? value, ValidationContext validationContext)
        {
            var model = validationContext.ObjectInstance as FbValueViewModel
                ?? throw new InvalidOperationException();

            if
            (
                model.ValueType != VariableType.Int
                && model.ValueType != VariableType.Byte
                && model.ValueType != VariableType.Word)
            {
                return ValidationResult.Success;
            }

            // Unlike the float check, the text is not trimmed, so surrounding spaces count as
            // wrong symbols.
            string valueString = value!.ToString();

            return
                CheckByPermittedSymbols(valueString)
                .Or(CheckValueRange(valueString, model));
        }

        private static ValidationResult CheckByPermittedSymbols(string value)
        {
            var permittedSymbols = new List<char>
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
                '0'
            };

            // Except yields distinct characters: "a1a" reports "a" once. Empty text passes here
            // and is left to the range check, whose message states the allowed range.
            var wrongSymbolValues = value.ToCharArray().Except(permittedSymbols).ToList();

            if (wrongSymbolValues.Count <= 0)
            {
                return ValidationResult.Success;
            }

            return new ValidationResult(string.Format(Owen.ExternalInterfaces.Properties.Resources.WrongSymbols,
                string.Join(",", wrongSymbolValues)));
        }

        /// <summary>
        /// ContainsValue reports bad text through an exception, and its message becomes the
        /// validation error.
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
