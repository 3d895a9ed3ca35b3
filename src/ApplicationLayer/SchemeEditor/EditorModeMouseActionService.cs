/*
 * Gives diagram elements their editor-mode mouse behaviour. Each supported element type is mapped
 * to a double-click handler. InitializeElement gives a hand cursor to elements with a handler and
 * makes this service their mouse handler. HandleDoubleClick then dispatches on the element's exact
 * runtime type. The handlers edit a constant's text in place, open variable or network-variable
 * editors, or open the document of a macro or an ST function. The network handler also marks the
 * program as needing an update when the binding changes.
 */
namespace ProgramRelayFBD.ApplicationLayer.SchemeEditor;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Nevron.Diagram.WinForm;
using Nevron.GraphicsCore;
using Nevron.Diagram;
using Macroes;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using Owen.ExternalInterfaces;

using Interfaces;

public sealed class EditorModeMouseActionService : BaseMouseActionService, DomainLayer.Interfaces.IElementMouseActionService
{
    /// <summary>
    /// Keys are matched with GetType, so a subclass of a listed type gets no handler and no hand
    /// cursor. Both network element types share one handler.
    /// </summary>
    private readonly Dictionary<Type, Action<Element, NDrawingView>> _handlers;
    /// <summary>
    /// Static, so each new instance overwrites it, and the static handlers use the presenter of the
    /// most recently constructed service.
    /// </summary>
    private static IElementEditorPresenter _elementEditorPresenter;
    private readonly DomainLayer.IProjectSettingsModelRepository _projectSettingsModelRepo;

    internal EditorModeMouseActionService(IElementEditorPresenter elementEditorPresenter, DomainLayer.IProjectSettingsModelRepository projectSettingsModelRepo)
    {
        _elementEditorPresenter = elementEditorPresenter;
        _projectSettingsModelRepo = projectSettingsModelRepo;
        _handlers = new Dictionary<Type, Action<Element, NDrawingView>>
        {
            { typeof(ElementConstant), OnElementConstantDoubleClick },
            { typeof(ElementVariable), OnElementLoadVariableDoubleClick },
            { typeof(ElementVarSTORE), OnElementStoreVariableDoubleClick },
            { typeof(ElementNetReading), OnElementNetworkVariableDoubleClick },
            { typeof(ElementNetWriting), OnElementNetworkVariableDoubleClick },
            { typeof(ElementMacro), OnElementMacroDoubleClick },
            { typeof(StFunctionElement), OnStFunctionElementDoubleClick },
        };
    }

    public void InitializeElement(Element element)
    {
        // The cursor is set on the copy returned by CloneElementStyle, and that copy is then
        // assigned back to the element.
        var style = CloneElementStyle(element.Style);
        style.InteractivityStyle.Cursor.Type = _handlers.ContainsKey(element.GetType()) ? CursorType.Hand : CursorType.Default;
        element.Style = style;
        element.MouseActionService = this;
    }

    public void HandleDoubleClick(Element element, INView view)
    {
        // Elements without a handler ignore double-clicks silently.
        if (!_handlers.TryGetValue(element.GetType(), out var handler))
        {
            return;
        }
        // Every handler takes an NDrawingView. The constant handler needs its controls and
        // transform, and the others need its document or use it as a message-box owner.
        if (view is not NDrawingView drawingView)
        {
            throw new InvalidOperationException();
        }
        handler(element, drawingView);
    }

    public void HandleMouseDown(NMouseEventArgs args)
    {
    }

    private static void OnElementConstantDoubleClick(Element element, NDrawingView drawingView)
    {
        var textPrimitive = (NTextPrimitive)element.Primitives.GetChildByName("textTitle");

        // A constant without a "textTitle" primitive cannot be edited in place, so nothing
        // happens.
        if (textPrimitive == null)
        {
            return;
        }
        var control = textPrimitive.CreateInplaceEditControl(NPointF.Empty);
        if (control is not NInplaceEditTextBox editor)
        {
            return;
        }

        var propertyElement = (ElementConstant.PropertyElementConstant)element.Property;

        // The editor is hidden while it is added to the view and moved to device coordinates, and
        // is shown only once positioned, so it never appears in the wrong place.
        editor.Hide();
        drawingView.Controls.Add(editor);
        editor.Transform(drawingView.DocumentWorldToDevice);

        textPrimitive.OnStartInplaceEdit();
        editor.Multiline = false;

        // Committing happens on LostFocus. Enter moves focus away, so both Enter and clicking
        // elsewhere commit the value.
        editor.LostFocus += AppliedConstatnValue;
        editor.KeyDown += OnKeyDown;
        editor.Text = ((ElementConstant.PropertyElementConstant)element.Property).Value.ToString();
        editor.Show();
        editor.Focus();

        void AppliedConstatnValue(object sender, EventArgs e)
        {
            var editTextBox = (NInplaceEditTextBox)sender;
            try
            {
                // Unsubscribing first means a session commits once, even if focus is lost again
                // during the cleanup in the finally block.
                editor.LostFocus -= AppliedConstatnValue;
                // A false return from SetValue is turned into an OverflowException, so a rejected
                // value gets the same range message as a malformed one.
                if (!propertyElement.Value.SetValue(editTextBox.Text))
                {
                    throw new OverflowException();
                }
            }
            catch (Exception ex) when (ex is OverflowException or FormatException)
            {
                // The message shows the allowed range from MinValue and MaxValue. UpdateTextValue
                // then restores the element's displayed value.
                Owen.ExternalInterfaces.MessageBoxEx.Show(string.Format(Properties.Resources.FieldValueRangeBold, propertyElement.Value.MinValue, propertyElement.Value.MaxValue), Brand.Current.AppTitle, MessageBoxButtons.OK, Owen.ExternalInterfaces.OwenSystemImages.Exclamation, drawingView);
                ((ElementConstant)element).UpdateTextValue();
            }
            catch (Exception ex)
            {
                // Any other exception is shown in full, and the displayed value is restored in the
                // same way.
                Owen.ExternalInterfaces.MessageBoxEx.Show(ex.ToString(), Brand.Current.AppTitle, MessageBoxButtons.OK, Owen.ExternalInterfaces.OwenSystemImages.Exclamation);
                ((ElementConstant)element).UpdateTextValue();
            }
            finally
            {
                // This runs whether or not the commit succeeded. It ends the edit, copies the
                // primitive's text back into the box and removes the editor. It then refreshes
                // every other view of the same document; the current view is excluded.
                textPrimitive.OnEndInplaceEdit();
                editTextBox.Text = textPrimitive.Text;

                drawingView.Controls.Remove(editor);

                var views = drawingView.Document.Views.Except(new[] { drawingView });
                foreach (var view in views)
                {
                    view.SmartRefresh();
                }
            }
        }

        void OnKeyDown(object s, KeyEventArgs e)
        {
            if (e.KeyData != Keys.Enter)
            {
                return;
            }
            // Moving focus to the parent raises LostFocus, which commits the edit. Marking the key
            // as handled keeps Enter from doing anything else.
            editor.Parent.Focus();
            e.Handled = true;
        }
    }

    private static void OnElementLoadVariableDoubleClick(Element element, NDrawingView drawingView)
    {
        var property = (ElementVariable.PropertyElementVar)element.Property;

        var lastDescriptor = property.VariableDescriptor;
        // The editor returns a descriptor, and the property is reassigned only when that is a
        // different instance. Returning the same object means no change.
        var result = VariableEditor.EditVariableProperty(lastDescriptor, property);

        if (!ReferenceEquals(lastDescriptor, result))
        {
            property.VariableDescriptor = result;
        }
    }

    private static void OnElementStoreVariableDoubleClick(Element element, NDrawingView drawingView)
    {
        var property = (ElementVarSTORE.PropertyElementSTORE)element.Property;
        var lastDescriptor = property.VariableDescriptor;
        var result = VariableEditor.EditVariableProperty(lastDescriptor, property);

        if (!ReferenceEquals(lastDescriptor, result))
        {
            property.VariableDescriptor = result;
        }
    }

    private static async void OnElementMacroDoubleClick(Element element, NDrawingView drawingView)
    {
        if (element is not ElementMacro macro)
        {
            throw new ArgumentException(nameof(element));
        }
        // The macro's document is opened by its UniqueIdMacro. Errors reported through the
        // callback appear in a message box owned by the view.
        await _elementEditorPresenter.ShowDocumentEditor(macro.UniqueIdMacro, message => Owen.ExternalInterfaces.MessageBoxEx.Show(message, Brand.Current.AppTitle, MessageBoxButtons.OK, Owen.ExternalInterfaces.OwenSystemImages.Exclamation, drawingView));
    }

    private static void OnStFunctionElementDoubleClick(Element element, NDrawingView drawingView)
    {
        if (element is not StFunctionElement stFunctionElement)
        {
            throw new ArgumentNullException(nameof(stFunctionElement));
        }
        // Opens the ST function's document by FunctionUId.
        _elementEditorPresenter.ShowDocumentByFunctionId(stFunctionElement.FunctionUId);
    }

    private void OnElementNetworkVariableDoubleClick(Element element, NDrawingView drawingView)
    {
        // Needs a DrawingDocument for its DeviceDescription and for the update flag set at the
        // end.
        if (drawingView.Document is not DrawingDocument drawingDocument)
        {
            throw new InvalidOperationException();
        }

        // A network variable incompatible with the device's description is reported by throwing
        // with the check's message, and the editor does not open.
        if (!((ElementNetReading)element).CheckCompatibility(drawingDocument.DeviceDescription, out var errorMessage))
        {
            throw new InvalidOperationException(errorMessage);
        }

        var property = (ElementNetReading.PropertyElementNet)element.Property;
        var lastDescriptor = property.VariableDescriptor;
        // The pointer is read before editing so it can be compared afterwards. A descriptor that
        // is not an INetworkVariableInfo yields the default value.
        var lastPointer = (lastDescriptor as Owen.ExternalInterfaces.Interfaces.INetworkVariableInfo)?.GetValuePointer() ?? default;
        var result = NetworkVariableEditor.EditVariableProperty(lastDescriptor, property, _projectSettingsModelRepo);
        var isDescriptorChanged = !Equals(lastDescriptor, result);

        if (isDescriptorChanged)
        {
            property.VariableDescriptor = result;
        }

        var newPointer = (result as Owen.ExternalInterfaces.Interfaces.INetworkVariableInfo)?.GetValuePointer() ?? default;
        // A new program build is flagged if either the descriptor or its value pointer changed.
        // For example, an equal descriptor whose pointer moved still sets the flag.
        if (isDescriptorChanged || !Equals(lastPointer, newPointer))
        {
            drawingDocument.SetNeedUpdateProgram();
        }
    }
}
