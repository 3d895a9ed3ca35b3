/*
 * Validates a parameter path. After the code-page check it rejects, in this order, a leading
 * backslash, two backslashes in a row, and folder names made only of spaces, returning the message
 * of the first rule broken.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ProgramRelayFBD.ApplicationLayer.Services;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    using Properties = ProgramRelayFBD.Properties.Resources;

    public sealed class MappingParameterPathValidator : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var path = value.ToString();
            var validateTextByCodePageService = (IValidateTextByCodePageService)validationContext.GetService(typeof(IValidateTextByCodePageService)) ?? throw new InvalidOperationException();
            try
            {
                // A FormatException from the code-page service ends validation with its message;
                // other exceptions propagate.
                validateTextByCodePageService.Validate(path);
            }
            catch (FormatException ex)
            {
                return new ValidationResult(ex.Message);
            }
            if (StartsWithBackslash(path))
            {
                return new ValidationResult(Properties.VariableTable_ParameterPathCanNotStartWithBackslash);
            }
            else if (ContainsBackslash(path))
            {
                return new ValidationResult(Properties.VariableTable_ParameterPathCanNotContainTwoBackslashInRow);
            }
            else if (ContainsCatalogNameWhitespaceOnly(path))
            {
                return new ValidationResult(Properties.VariableTable_ParameterPathCanNotBeEmptyString);
            }
            return ValidationResult.Success;
        }

        private static bool StartsWithBackslash(string path)
        {
            return path.StartsWith("\\");
        }

        private static bool ContainsBackslash(string path)
        {
            return path.Contains("\\\\");
        }

        private static bool ContainsCatalogNameWhitespaceOnly(string path)
        {
            // Removing spaces turns a space-only segment into a doubled or leading backslash: "a\
            // \b" becomes "a\\b" and " \b" becomes "\b". A path made only of whitespace also
            // fails, while an empty path passes this check.
            var whitespaceProccesedPath = path.Replace(" ", string.Empty);
            return path.Length > 0 && (string.IsNullOrWhiteSpace(path)
                || whitespaceProccesedPath.Contains("\\\\")
                || whitespaceProccesedPath.StartsWith("\\"));
        }
    }
}
