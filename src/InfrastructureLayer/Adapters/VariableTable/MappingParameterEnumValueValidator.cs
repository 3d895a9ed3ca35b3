/*
 * Passes the value's text to the code-page validator taken from the validation context's service
 * provider. A FormatException turns into the failure message; other exceptions propagate, and a
 * missing service throws InvalidOperationException.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ProgramRelayFBD.ApplicationLayer.Services;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable
{
    public sealed class MappingParameterEnumValueValidator : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var validateTextServiceProvider = (IValidateTextByCodePageService)validationContext.GetService(typeof(IValidateTextByCodePageService)) ?? throw new InvalidOperationException();
            try
            {
                validateTextServiceProvider.Validate(value.ToString());
                return ValidationResult.Success;
            }
            catch(FormatException ex)
            {
                return new ValidationResult(ex.Message);
            }
        }
    }
}
