/*
 * Exposes a fixed list of variable decorators as tree-list rows and tracks which one is selected.
 * The selection starts at EmptyVariableDecorator.Instance, so Description can read a comment
 * before anything is picked. The list is copied once in the constructor, so later changes to the
 * source sequence are not seen.
 */
using System.Collections.Generic;
using System.Linq;
using Nevron.UI.WinForm.Controls;
using Owen.General;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.PresentationLayer.Presenters
{
    internal class VariableCollectionViewModel : MVP.BaseViewModel, IVariableCollectionViewModel
    {
        private readonly List<VariableInfoBaseDecorator> _variableDecorators;
        private VariableInfoBaseDecorator _selectedVariableDescription;

        public VariableCollectionViewModel(IEnumerable<VariableInfoBaseDecorator> variableInfoDecorators)
        {
            _variableDecorators = variableInfoDecorators.ToList();
            _selectedVariableDescription = EmptyVariableDecorator.Instance;
        }

        public VariableInfoBaseDecorator SelectedVariableDescription
        {
            get { return _selectedVariableDescription; }
            set
            {
                _selectedVariableDescription = value;
                OnPropertyChanged(() => SelectedVariableDescription);
            }
        }

        public string Description
        {
            // Reads the comment of whichever decorator is currently selected.
            get { return _selectedVariableDescription.InfoVariable.Comment; }
        }

        public IEnumerable<NTreeNode> GetTreeNodes(IList<NTreeListColumn> columns)
        {
            // The query is deferred: rows are built, and columns[0] and columns[1] indexed, each
            // time the result is enumerated, producing new nodes each time. Each row keeps its
            // decorator in Tag, and a two-line variable name is shown on one line with a space in
            // place of the line break.
            return from item in _variableDecorators
                let info = item.InfoVariable
                select new NTreeListNode
                {
                    Tag = item,
                    SubItems =
                    {
                        new NTreeListNodeStringSubItem(info.NameVariable.Replace(System.Environment.NewLine, " "))
                        {
                            Column = columns[0]
                        },
                        new NTreeListNodeStringSubItem(info.TypeVariable.ToDisplayName())
                        {
                            Column = columns[1]
                        }
                    }
                };
        }

        public IEnumerable<VariableInfoBaseDecorator> GetVariableDecorators()
        {
            // Returns the stored list itself, not a copy.
            return _variableDecorators;
        }
    }
}
