/*
 * Extends the diagram context menu tool so that a replaceable state object, starting as
 * EditContextMenuToolState, decides which commands appear. ShowContextMenu hit-tests the element
 * under the mouse and asks the current state for commands. It then shows either the menu the view
 * builds or a temporary menu made from those commands. The state is told through
 * HandleCloseContextMenu in every case, including early returns and exceptions. States can switch
 * the tool's behaviour through ChangeState.
 */
#region Using Directives

using System.Linq;
using System.Windows.Forms;
using Nevron.Dom;
using Nevron.Diagram.WinForm;
using Nevron.Filters;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.InfrastructureLayer.Details.ContextMenuToolState;

#endregion

namespace ProgramRelayFBD.InfrastructureLayer.Details
{
    public sealed class MyContextMenuTool : NContextMenuTool
    {
        #region Fields

        private readonly IFormView _mainForm;
        private INElement? _curElement;
        private IContextMenuToolState _currentState = EditContextMenuToolState.Instance;

        #endregion

        #region Constructors

        public MyContextMenuTool(IFormView mainForm)
        {
            _mainForm = mainForm;
        }

        #endregion

        #region Methods

        protected override INElement? DetermineContextMenuElement(INElement element)
        {
            _curElement = base.DetermineContextMenuElement(element);
            return _curElement;
        }

        protected override void ShowContextMenu()
        {
            // Only instances of Element count as hits at the current mouse point; when nothing
            // matches, the result is null.
            var clickedElement = (INElement?) View.LastActiveDocumentContentHit(Controller.MouseInfo.DevicePoint, -1, new NInstanceOfTypeFilter(typeof(Element)));
            var element = base.DetermineContextMenuElement(clickedElement);

            try
            {
                var commands = _currentState.GetContextCommands(element, this, _mainForm, new ContextCommandFactory(_mainForm)).ToArray();
                // With no commands nothing is shown, but the finally block still notifies the
                // state.
                if (commands.Length == 0)
                    return;

                var menu = View.BuildContextMenu(DetermineContextMenuElement(clickedElement));
                if (menu != null)
                {
                    menu.Show(View, Control.MousePosition);
                }
                else
                {
                    // Used when the view builds no menu: a temporary NContextMenu shows the
                    // commands at the cursor. The commands are cleared from its collection before
                    // it is disposed and are then disposed one by one in the loop below.
                    using (var contextMenu = new NContextMenu())
                    {
                        contextMenu.Commands.AddRange(commands);
                        contextMenu.Show(Cursor.Position);
                        contextMenu.Commands.Clear();
                    }

                    foreach (var command in commands)
                        command.Dispose();
                }
            }
            finally
            {
                _currentState.HandleCloseContextMenu(clickedElement, this);
            }
        }

        internal void ChangeState(IContextMenuToolState newState)
        {
            _currentState = newState;
        }

        #endregion
    }
}
