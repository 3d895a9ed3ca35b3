/*
 * Scheme analysis rule that fails compilation when an ST function element refers to a function id
 * that the function repository does not contain; other elements are ignored.
 */
using Nevron.Dom;
using Owen.Compiling;
using ProgramRelayFBD.DomainLayer.Commands;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.DomainLayer.SchemeAnalyzer;

internal sealed class StFunctionElementExistInLibraryRule : BaseRule
{
    private readonly IFunctionRepository _stFunctionRepository;

    public StFunctionElementExistInLibraryRule(IFunctionRepository stFunctionRepository, BaseRule nextRule = null)
            : base(nextRule)
    {
        _stFunctionRepository = stFunctionRepository;
    }

    internal override void ExecuteRule(Element element)
    {
        if (!(element is StFunctionElement stFunctionElement))
        {
            return;
        }

        if (!_stFunctionRepository.Contains(stFunctionElement.FunctionUId))
        {
            // The scroll command is passed with the exception, and its hash code and the element
            // title are formatted into the message.
            var scrollToElementCommand = new ScrollToElementCommand(stFunctionElement);

            throw new CompilerException(
                    string.Format(Resources.StFunctionElementNotExist, scrollToElementCommand.GetHashCode(), stFunctionElement.Title), new[]
                    {
                            stFunctionElement
                    }, ClassError.Ok, scrollToElementCommand);
        }
    }
}
