/*
 * Validates a string against a code page, with no return value.
 */
namespace ProgramRelayFBD.ApplicationLayer.Services;

public interface IValidateTextByCodePageService
{
    void Validate(string text);
}
