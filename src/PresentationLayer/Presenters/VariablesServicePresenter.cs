using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    /// <summary>
    /// The service variables of a document for the page that picks one; they are shown by name and
    /// type like the variables of the input and output pages.
    /// </summary>
    internal sealed class VariablesServicePresenter : VariableCollectionViewModel
    {
        public VariablesServicePresenter(IEnumerable<ServiceVariableInfo> serviceVariables)
            : base(serviceVariables.Select(item => new ReadOnlyVariableInfoDecorator(item)))
        {
        }
    }
}
