/*
 * Selector tool that adjusts what ends up selected. After a click or rectangle selection it
 * deselects inputs, outputs and routable connectors from a mixed selection, keeping connectors
 * internal to it. On drill-down it remembers the new selection. If that selection is only
 * connectors, their protection is set to none, and the next drill-down gives them point and
 * rectangle selection back. Protection changes run inside ModifiedService.Pause.
 */
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Diagram.WinForm;
using Nevron.Dom;
using Nevron.Filters;
using Owen.ExternalInterfaces;
using System;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    /// <summary>
    /// Класс инструмента выделения объекта на схеме мышкой
    /// </summary>
    public sealed class NMySelectorTool : NSelectorTool
    {
        /// <summary>
        /// Carries the drilled-down selection from one DrillDownSelect call to the next.
        /// </summary>
        private readonly NNodeList selectedNodes = new NNodeList();

        /// <summary>
        /// Изменяет свойства коннекторов для single selection
        /// </summary>
        private void ChangeProtection(NNodeList list, NAbilities abilities)
        {
            // Applied only when the batch reports that protection can be changed; otherwise
            // nothing happens.
            var batch = new NBatchAction(Document, list);
            if (batch.CanChangeProtection())
            {
                batch.ChangeProtection(abilities, true);
            }
        }

        /// <summary>
        /// Раскрытие элемента. Дополнительно меняет свойства коннекторов для single selection
        /// </summary>
        protected override void DrillDownSelect()
        {
            base.DrillDownSelect();

            // Missing the service throws before the remembered selection is touched.
            var modifiedService = (ModifiedService)Document.GetServiceOfType(typeof(ModifiedService));
            if (modifiedService == null)
            {
                throw new ArgumentNullException("modifiedService");
            }

            if (selectedNodes.Count > 0)
            {
                // Connectors from the previous drill-down get select-by-point and select-by-rect
                // back before the list is cleared.
                NNodeList nodes = selectedNodes.Filter(new NInstanceOfTypeFilter(typeof(NRoutableConnector)));
                if (nodes.Count > 0)
                {
                    modifiedService.Pause(
                        () => ChangeProtection(nodes, new NAbilities(AbilitiesMask.CanSelectByPoint | AbilitiesMask.CanSelectByRect)));
                }

                selectedNodes.Clear();
            }

            NSelection selection = View.Selection;
            if (selection.NodesCount > 0)
            {
                selectedNodes.AddRange(selection.Nodes);
                NNodeList nodes = selectedNodes.Filter(new NInstanceOfTypeFilter(typeof(NRoutableConnector)));
                // Protection is cleared only when every selected node is a connector; one shape in
                // the selection leaves all protections unchanged.
                if (nodes.Count == selectedNodes.Count)
                {
                    modifiedService.Pause(
                        () => ChangeProtection(nodes, new NAbilities(AbilitiesMask.CanNone)));
                }

                selection.SingleSelect(selectedNodes);
            }
        }

        /// <summary>
        /// Выделить по клику
        /// </summary>
        protected override void ClickSelect()
        {
            base.ClickSelect();
            DeselectElements();
        }

        /// <summary>
        /// Выделить по прямоугольнику
        /// </summary>
        protected override void RegionSelect()
        {
            base.RegionSelect();
            DeselectElements();
        }

        /// <summary>
        /// Снятие выделения с некоторых элементов
        /// </summary>
        private void DeselectElements()
        {
            bool isNeedCancelDeselectElements = false; // отменяем снятие выделения с элементов, если только выделяются переменные, провода и т.д.
            NNodeList deselectingNodes = new NNodeList();

            DrawingView view = View as DrawingView;

            foreach (INNode node in View.Selection.Nodes)
            {
                // Inputs, outputs and connectors are candidates for deselection; any other node
                // makes the selection mixed.
                if (node is BaseElementInput || node is BaseElementOutput || node is NRoutableConnector)
                {
                    deselectingNodes.Add(node);
                }
                else
                {
                    isNeedCancelDeselectElements = true;
                }
            }

            if (view != null)
            {
                // Connectors internal to the selection stay selected.
                NNodeList internalConnectors = view.Selection.Nodes.GetInternalConnectors();
                foreach (INNode item in internalConnectors)
                {
                    deselectingNodes.Remove(item);
                }
            }

            // Deselection happens only in a mixed selection. Selecting only variables and wires
            // leaves it unchanged, while an element plus an outside wire keeps just the element.
            if (deselectingNodes.Count > 0 & isNeedCancelDeselectElements)
            {
                View.Selection.Deselect(deselectingNodes);
            }
        }
    }
}
