/*
 * Turns a variable dragged from a tree onto the scheme into a new diagram element, which can also
 * be wired to a port under the cursor. CanDropOnEnter captures the dragged BaseVariableInfo.
 * CanDropOnOver tracks and highlights a port that can accept it. Drop uses both to create, place
 * and connect the element. These two fields are the only state carried between the callbacks, and
 * Drop clears them whatever the outcome. A read-only service variable cannot become a writing
 * element, whether Shift requests one or an output port target implies one.
 */
using Nevron.Dom;
using Nevron.Filters;
using Nevron.Diagram;
using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using System.Windows.Forms;
using Nevron.UI.WinForm.Docking;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor
{
    internal class DragDropVariableReferenceService : IDragDropElementService
    {
        #region Public Constants

        /// <summary>
        /// Value of the Shift bit in DragEventArgs.KeyState. Drop compares the whole KeyState to
        /// it, so Shift held together with any other reported key or button does not count.
        /// </summary>
        internal const Int32 ShiftKey = 0x00000004;

        #endregion
        #region Declaration Fields

        private readonly IVariableElementFactory _elementFactory;

        private BaseVariableInfo _variableInfo;
        /// <summary>
        /// Port highlighted by the last CanDropOnOver; null when the drop should create a
        /// free-standing element.
        /// </summary>
        private PortConnection _connectingPort;

        #endregion
        #region Public Properties

        public ServiceStatus Status { get; set; }

        #endregion
        #region Constructors And Destructors

        public DragDropVariableReferenceService(IVariableElementFactory elementFactory)
        {
            _elementFactory = elementFactory;
        }

        #endregion

        #region Explicit Interface Methods

        public void Drop(NDragDropTargetTool dragDropTargetTool, DragEventArgs e)
        {
            // The enclosing document view, if there is one, stays suspended for the whole drop and
            // is resumed in finally.
            var docView = ((NDrawingDragDropTool)dragDropTargetTool).View.GetParents().OfType<NDocumentView>().FirstOrDefault();
            try
            {
                docView?.Suspend();

                var view = ((NDrawingDragDropTool)dragDropTargetTool).View;

                var drawingView = view as DrawingView;
                if (drawingView != null)
                {
                    // Removes the port highlight left by CanDropOnOver before anything else, so it
                    // disappears even when the drop is rejected below.
                    var createConnectorTool = drawingView.ToolConnector as NMyCreateConnectorTool;
                    createConnectorTool?.HighlightPort(null);
                }

                // No variable was captured on enter, so there is nothing to create; finally still
                // resets the state.
                if (_variableInfo == null)
                {
                    return;
                }

                // A linked element is made when Shift is the only key state or when the target is
                // an output port; output ports use the same writability rule as
                // CheckIfConnectionValid.
                var createLinkedElement = e.KeyState == ShiftKey || _connectingPort?.TypePort == PortType.Output;

                if (createLinkedElement && !CanWriteValueToVariable(_variableInfo))
                {
                    throw new InvalidOperationException(Resources.CantCreateReadOnlyStoreVariable);

                }

                var posClient = view.PointToClient(Cursor.Position);

                // Client pixels are mapped back through the inverted scene-to-world transform to
                // get document coordinates.
                var posWord = view.SceneToWorld.InvertPoint(new NPointF(posClient));
                var element = _elementFactory.CreateElementByVariableInfo(_variableInfo, createLinkedElement);

                view.Document.BeginUpdate();
                // Centres the element on the cursor, so a cursor at (200,150) and a 40x20 element
                // give location (180,140). Grid alignment and ConnectToPort may move it
                // afterwards.
                element.Location = new NPointF(posWord.X - (element.Width / 2), posWord.Y - (element.Height / 2));
                ((NDrawingDragDropTool)dragDropTargetTool).Document.ActiveLayer.AddChild(element);

                // Runs after the element is in the layer and binds it to the dropped variable.
                ReplaceElementDescriptor(element);

                view.AlignToGrid(new NNodeList(new INNode[] { element }));

                //Если идет подключение к порту
                if (_connectingPort != null)
                {
                    ConnectToPort(element, dragDropTargetTool);
                }

                view.Document.EndUpdate();
            }
            finally
            {
                docView?.Resume();

                // Cleared in every case, so a later drag cannot reuse a stale variable or port.
                _connectingPort = null;
                _variableInfo = null;
            }
        }

        public bool CanDropOnEnter(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e)
        {
            _variableInfo = null;
            _connectingPort = null;
            // Only tree nodes whose Tag is a BaseVariableInfo are accepted; the state is cleared
            // first, so a rejected drag leaves nothing behind.
            var lightUIObject = e.NewValue.Data.GetData(typeof(NTreeNode)) as NLightUIObject;
            if (lightUIObject != null)
            {
                var varInfo = lightUIObject.Tag as BaseVariableInfo;
                if (varInfo != null)
                {
                    e.NewValue.Effect = DragDropEffects.Move;
                    _variableInfo = varInfo;
                    e.Handled = true;
                    return true;
                }
            }
            return false;
        }

        public bool CanDropOnOver(NDragDropTargetTool dragDropTargetTool, CancelableEventArgs<DragEventArgs> e)
        {
            //Get current point to over (Cursor.Position)
            var posClient = ((NDrawingDragDropTool)dragDropTargetTool).View.PointToClient(Cursor.Position);

            // Hit-tests ports under the cursor; only the first hit is considered below.
            var list = ((NDrawingDragDropTool)dragDropTargetTool).View.HitTestDocument(new NPointF(posClient), new NPortTypeFilter(true, true));

            var drawingView = ((NDrawingDragDropTool)dragDropTargetTool).View as DrawingView;
            if (drawingView != null)
            {
                var createConnectorTool = drawingView.ToolConnector as NMyCreateConnectorTool;
                if (createConnectorTool != null)
                {
                    // Over empty space the drop is allowed and creates an unconnected element.
                    if (list.Count == 0)
                    {
                        createConnectorTool.HighlightPort(null);
                        _connectingPort = null;
                        e.NewValue.Effect = DragDropEffects.Move;
                    }
                    else
                    {
                        if (list.Count > 0)
                        {
                            var toPort = list[0] as PortConnection;
                            // A port qualifies when it has no connections yet or is an output,
                            // which is accepted even when already connected. The variable must
                            // also suit the port's direction.
                            if (toPort != null && (toPort.ConnectedPoints == null || toPort.ConnectedPoints.Count == 0 || toPort.TypePort == PortType.Output))
                            {
                                if (CheckIfConnectionValid(toPort, _variableInfo))
                                {
                                    createConnectorTool.HighlightPort(toPort);
                                    e.NewValue.Effect = DragDropEffects.Move;

                                    _connectingPort = toPort;
                                    e.Handled = true;
                                    return true;
                                }
                            }
                        }

                        // Over a port that cannot take the variable, the drop is refused with
                        // effect None.
                        createConnectorTool.HighlightPort(null);
                        _connectingPort = null;
                        e.NewValue.Effect = DragDropEffects.None;
                        return false;
                    }
                }
            }

            // Reached over empty space, or when the view lacks the custom connector tool; in that
            // case ports are not tracked at all.
            e.Handled = true;
            return true;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Only service variables can be read-only here; every other variable kind counts as
        /// writable.
        /// </summary>
        private bool CanWriteValueToVariable(BaseVariableInfo variable)
        {
            if (variable is ServiceVariableInfo serviceVariableInfo)
            {
                return !serviceVariableInfo.VariableDescriptor.IsReadOnly;
            }

            return true;
        }

        /// <summary>
        /// Подключение вставляемого элемента к порту
        /// </summary>
        private void ConnectToPort(NShape inserting, NDragDropTargetTool dragDropTargetTool)
        {
            var inPort = inserting.Ports.DefaultInwardPort;
            // Vertical distance from the element's top to its inward port, kept so that the port,
            // not the element's top, lines up with the target port.
            var portOffsetY = inPort.Location.Y - inserting.Location.Y;

            var isOutPort = _connectingPort.TypePort == PortType.Output;
            // Moves the element 10 units right of an output port or 10 left of any other port. Y
            // is set so the inward port sits at the target port's height: target Y 300 and offset
            // 15 give element Y 285.
            inserting.Location = new NPointF(inserting.Location.X + (isOutPort ? 10 : -10),
                ((NShapePoint)_connectingPort).Location.Y - portOffsetY);

            // The connector runs from the target port to the element's inward port; its plugs and
            // the target port are then connected explicitly.
            var connector = Connector.Factory.Create(new List<NPointF>
            {
                ((NShapePoint) _connectingPort).Location,
                ((NShapePoint) inPort).Location
            }, _connectingPort, (PortConnection)inPort, false);

            ((NDrawingDragDropTool)dragDropTargetTool).View.Document.ActiveLayer.AddChild(connector);

            connector.StartPlug.Connect(inserting.Ports.DefaultInwardPort);
            connector.EndPlug.Connect(_connectingPort);

            _connectingPort.Connect(inserting.Ports.DefaultInwardPort);
        }

        private void ReplaceElementDescriptor(Element element)
        {
            // Elements that do not hold a variable descriptor are left unchanged.
            var storeElement = element as IVariableDescriptorContainer;
            storeElement?.SetVariableDescriptor(null, _variableInfo);
        }

        private static bool CheckIfConnectionValid(PortConnection port, BaseVariableInfo variable)
        {
            // Inputs accept any variable; an output port requires a writable service variable, the
            // same rule as CanWriteValueToVariable.
            if (port.TypePort == PortType.Output)
            {
                if (variable is ServiceVariableInfo serviceVariableInfo)
                {
                    return !serviceVariableInfo.VariableDescriptor.IsReadOnly;
                }
            }

            return true;
        }

        #endregion
    }
}
