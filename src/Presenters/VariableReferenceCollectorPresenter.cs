using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Presenters
{
    /// <summary>
    /// The references of one variable, shown with a text above them; in edit mode a reference can
    /// be reset, which clears it where it stands and drops it from the list.
    /// </summary>
    internal sealed class VariableReferenceCollectorPresenter
    {
        private readonly List<BaseReferenceToVariableDescriptor> _references;
        private readonly ICommand _closeCommand;

        public VariableReferenceCollectorPresenter(IEnumerable<BaseReferenceToVariableDescriptor> references, string displayedText, ICommand closeCommand)
        {
            _references = references?.ToList() ?? throw new ArgumentNullException(nameof(references));
            DisplayedText = displayedText;
            _closeCommand = closeCommand ?? throw new ArgumentNullException(nameof(closeCommand));
        }

        /// <summary>
        /// Raised after a reference was reset and left the list.
        /// </summary>
        public event EventHandler ReferencesChanged;

        public string DisplayedText { get; }

        public IReadOnlyList<BaseReferenceToVariableDescriptor> References => _references;

        public void ResetReference(BaseReferenceToVariableDescriptor reference)
        {
            if (!_references.Remove(reference))
            {
                return;
            }

            reference.ClearReference();
            ReferencesChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Close() => _closeCommand.Execute();
    }
}
