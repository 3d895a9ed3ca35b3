/*
 * Holds a status-panel control together with its TypeStatusPanel kind. A static helper turns the
 * visibility bit for one panel kind on or off in a VisibledStatusPanel flag set passed by
 * reference.
 */
using System;
using System.Windows.Forms;

namespace ProgramRelayFBD
{
    internal class StatusPanelState
    {
        private Control panel;
        private TypeStatusPanel typePanel;

        public Control Panel => this.panel;

        public TypeStatusPanel TypePanel => this.typePanel;

        public StatusPanelState(Control panel, TypeStatusPanel typePanel)
        {
            this.panel = panel;
            this.typePanel = typePanel;
        }

        /// <summary>
        /// Each handled kind maps to the VisibledStatusPanel flag of the same name. True ORs that
        /// flag in, false masks it out with its complement, and all other bits stay unchanged. For
        /// example, state Ram|Stack with (Stack, false) becomes Ram. Setting a bit that is already
        /// set, or clearing one that is already clear, leaves state as it was.
        /// </summary>
        internal static void SetVisibled(ref VisibledStatusPanel state, TypeStatusPanel typePanel, bool value)
        {
            switch (typePanel)
            {
                case TypeStatusPanel.Ram:
                    state = value ? state | VisibledStatusPanel.Ram : state & ~VisibledStatusPanel.Ram;
                    break;
                case TypeStatusPanel.Rom:
                    state = value ? state | VisibledStatusPanel.Rom : state & ~VisibledStatusPanel.Rom;
                    break;
                case TypeStatusPanel.Retain:
                    state = value ? state | VisibledStatusPanel.Retain : state & ~VisibledStatusPanel.Retain;
                    break;
                case TypeStatusPanel.Stack:
                    state = value ? state | VisibledStatusPanel.Stack : state & ~VisibledStatusPanel.Stack;
                    break;
                case TypeStatusPanel.Variable:
                    state = value ? state | VisibledStatusPanel.Variable : state & ~VisibledStatusPanel.Variable;
                    break;
                case TypeStatusPanel.FunctionalBlock:
                    state = value ? state | VisibledStatusPanel.FunctionalBlock : state & ~VisibledStatusPanel.FunctionalBlock;
                    break;
                // Any TypeStatusPanel value outside the six handled kinds throws before state is
                // assigned, so the caller's flags keep their old value.
                default:
                    throw new NotSupportedException(Properties.Resources.StatusPanelTypeNotSupported);
            }
        }

    }
}
