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
        /// Sets or clears the one flag that matches the panel type and leaves every other flag as
        /// it was.
        /// </summary>
        internal static void SetVisibled(ref VisibledStatusPanel state, TypeStatusPanel typePanel, bool value)
        {
            switch (typePanel)
            {
                case TypeStatusPanel.Ram:
                    state = value ? state | VisibledStatusPanel.ram : state & ~VisibledStatusPanel.ram;
                    break;
                case TypeStatusPanel.Rom:
                    state = value ? state | VisibledStatusPanel.rom : state & ~VisibledStatusPanel.rom;
                    break;
                case TypeStatusPanel.Retain:
                    state = value ? state | VisibledStatusPanel.retain : state & ~VisibledStatusPanel.retain;
                    break;
                case TypeStatusPanel.Stack:
                    state = value ? state | VisibledStatusPanel.stack : state & ~VisibledStatusPanel.stack;
                    break;
                case TypeStatusPanel.Variable:
                    state = value ? state | VisibledStatusPanel.variable : state & ~VisibledStatusPanel.variable;
                    break;
                case TypeStatusPanel.FunctionalBlock:
                    state = value ? state | VisibledStatusPanel.function : state & ~VisibledStatusPanel.function;
                    break;
                // A panel type with no matching flag throws, so a new TypeStatusPanel value needs
                // a case here.
                default:
                    throw new NotSupportedException(Properties.Resources.StatusPanelTypeNotSupported);
            }
        }

    }
}
