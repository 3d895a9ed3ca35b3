/*
 * Manages the editable inputs and outputs of a macro diagram. CreateInputsOutputs lays out the
 * initial discrete pins from the macro's device description, and the commands from
 * MacroContextCommandFactory let the user add a pin through AddInputOutput or delete one through
 * OnRemoveElementCmdClick. Adding picks a free index, reuses the first vertical gap wide enough
 * for a pin or else goes below the last one, grows the document height when needed, and throws
 * InvalidOperationException at 250 pins of a kind, which the click handler shows as a message box.
 * Views are refreshed and the macro marked modified only after a change goes through.
 */
using System.Linq;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using ExtensionNevronMethods = Owen.ExternalInterfaces.ExtensionNevronMethods;
using Owen.General;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Константный класс - фабрика создания дискретных входов и выходов
    /// <para>Создает элементы входов и выходов для входного и выходного сопровождения макроблоков</para>
    /// </summary>
    internal sealed class InputsOutputsMacroFactory : InputsOutputsBaseFactory
    {
        /// <summary>
        /// Upper bounds checked in AddInputOutput before a pin is added, and passed as the limit
        /// when searching for a free index.
        /// </summary>
        internal const int MaxInputCount = 250;
        internal const int MaxOutputCount = 250;
        /// <summary>
        /// Pin spacing derives from this value: consecutive pins sit 2 * FontSize = 20 units apart.
        /// </summary>
        internal const float FontSize = 10;

        public override void CreateInputsOutputs(NDrawingDocument document)
        {
            // The document must be a Macro; any other document type makes this cast throw.
            var macro = (Macro)document;
            var description = macro.DeviceDescription;
            
            DrawingView docView = (DrawingView)macro.Views[0];

            FitDocumentBoundsToView(document, docView);

            // Список всех имен входных и выходных переменных
            var inputNames = Enumerable.Range(1, description.GetDiscreteInputCount()).Select(item => "I" + item).ToList();
            var outputNames = Enumerable.Range(1, description.GetDiscreteOutputCount()).Select(item => "Q" + item).ToList();

            // Создание входов
            var builder = ElementBuilder.Instance;
            var director = new InputOutputDirector(builder, ElementBlock.FontName, FontSize, null, default(VariableType), 30f);
            for (int i = 0; i < description.GetDiscreteInputCount(); i++)
            {
                // Inputs stack down the left edge at y = i * 20, so the fourth input (i = 3) lands
                // at y = 60.
                NPointF location = new NPointF(0, i * 2 * FontSize);
                MacroInput elInput = MacroInput.Create(inputNames[i], i, location, director);
                macro.ActiveLayer.AddChild(elInput);
            }

            // Создание выходов
            float xCoord = document.Width - 30f;
            // Outputs use the same spacing in a column 30 units left of the document's right edge.
            director = new InputOutputDirector(builder, ElementBlock.FontName, FontSize, default(VariableType), null, 30f);
            for (int i = 0; i < description.GetDiscreteOutputCount(); i++)
            {
                NPointF location = new NPointF(xCoord, i * 2 * FontSize);
                MacroOutput elInput = new MacroOutput(outputNames[i], i, location, director);
                // Outputs are built by the constructor and then initialized, whereas inputs come
                // ready from MacroInput.Create.
                elInput.Initialize(null);
                macro.ActiveLayer.AddChild(elInput);
            }
        }

        internal static void AddInputOutput(NDrawingDocument document, bool addInput)
        {
            // Only pins of the requested kind are counted; this list drives both the origin reset
            // and the limit check.
            var elements = document.ActiveLayer.Children(new NInstanceOfTypeFilter(addInput ? typeof(MacroInput) : typeof(MacroOutput)));

            void FitDocumentLocation()
            {
                // When no pin of this kind exists yet, the document is moved back to the origin
                // before the first one is placed.
                if (elements.Count == 0)
                {
                    document.Location = new NPointF(0, 0);
                }
            }

            FitDocumentLocation();

            // With 250 pins of that kind already present the add is refused; OnAddElementCmdClick
            // catches the exception and shows its message.
            if (elements.Count >= (addInput ? MaxInputCount : MaxOutputCount))
            {
                throw new System.InvalidOperationException(addInput ? string.Format(Resources.MacroInputAddError, MaxInputCount) : string.Format(Resources.MacroOutputAddError, MaxOutputCount));
            }

            int elementIndex = GetElementIndex(document, addInput);
            // Names are one-based while indices are zero-based: free index 4 gives I5 or Q5.
            string elementName = addInput ? string.Format("I{0}", elementIndex + 1) : string.Format("Q{0}", elementIndex + 1);

            float yCoord = GetStartYcoord(document, addInput);

            var xCoord = GetStartXCoord(document, addInput);

            // The input and output directors differ only in which of the two pin-type arguments is
            // null.
            InputOutputDirector director = addInput ? new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, FontSize, null, default(VariableType), 30f) :
                new InputOutputDirector(ElementBuilder.Instance, ElementBlock.FontName, FontSize, default(VariableType), null, 30f);

            NPointF location = new NPointF(xCoord, yCoord);

            Element element;

            if (addInput)
            {
                element = MacroInput.Create(elementName, elementIndex, location, director);
            }
            else
            {
                element = new MacroOutput(elementName, elementIndex, location, director);
                element.Initialize(null);
                element.Location = location;
            }

            document.ActiveLayer.AddChild(element);

            // Grows the page downward if the new pin lands below its current bottom.
            FitDocumentBoundsToElement(document, element);
        }
        
        private static void FitDocumentBoundsToElement(NDrawingDocument document, Element element)
        {
            float bottom = element.Location.Y + element.Height;
            // Height changes only when the element's bottom is more than 0.05 below the document's
            // bottom; the document is never shrunk here.
            if (bottom - (document.Bounds.Y + document.Height) > 0.05)
                document.Height = bottom - document.Bounds.Y;
        }

        /// <summary>
        /// Начальная координата по х для элемента
        /// </summary>
        /// <param name="document">Документ</param>
        /// <param name="addInput">Признак добавляемого элемента: входа или выхода</param>
        private static float GetStartXCoord(NDrawingDocument document, bool addInput)
        {
            var elements = document.ActiveLayer.Children(new NInstanceOfTypeFilter(addInput ? typeof(MacroInput) : typeof(MacroOutput)));

            // The first input goes at x = 0 and the first output 32.5 units left of the right
            // bound; later pins take the X of the first matching child in the layer.
            if (elements.Count == 0)
                return addInput ? 0 : document.Bounds.Right - 30f - 2.5f;
            else
                return ((Element)elements[0]).Location.X;
        }

        /// <summary>
        /// Начальная координата по y для элемента
        /// </summary>
        /// <param name="document">Документ</param>
        /// <param name="addInput">Признак добавляемого элемента: входа или выхода</param>
        private static float GetStartYcoord(NDrawingDocument document, bool addInput)
        {
            var elements = document.ActiveLayer.Children(new NInstanceOfTypeFilter(addInput ? typeof(MacroInput) : typeof(MacroOutput)));

            // An empty column starts at y = 0.
            if (elements.Count == 0)
                return 0;

            // Выбор уже существующих элементов
            elements.Sort(NodeCoordinatesComparer.Instance);
            Element elem;
            // After sorting by coordinates, neighbours are scanned for a gap of at least 30 units
            // (1.5 pin steps) and the new pin goes 20 below the upper one: pins at 0, 20 and 60
            // give 40, while pins at 0, 20 and 40 have no gap and fall through to 60.
            for (int i = 0; i < elements.Count - 1; i++)
            {
                elem = (Element)elements[i];
                // Если между двумя элементами есть место для еще одного элемента, то будет установлен элемент здесь
                if (((Element)elements[i + 1]).Location.Y - elem.Location.Y >= FontSize * 2 * 1.5f)
                    return elem.Location.Y + FontSize * 2;
            }

            // В противном случае за последним элементом
            return ((Element)elements[elements.Count - 1]).Location.Y + FontSize * 2f;
        }

        /// <summary>
        /// Определяет индекс добавляемого элемента
        /// </summary>
        /// <returns></returns>
        private static int GetElementIndex(NDrawingDocument document, bool input)
        {
            // Indices are collected from ElementInput or ElementOutput children and handed to
            // GetFreeIndex with the 250 limit as its bound; a layer with no such children yields
            // index 0.
            var elements = document.ActiveLayer.Children(new NInstanceOfTypeFilter(input ? typeof(ElementInput) : typeof(ElementOutput)));

            if (elements.Count == 0)
                return 0;

            uint nextIndex;

            elements.Cast<object>()
                .Select(el => input ? ((ElementInput)el).IndexInput : ((ElementOutput)el).IndexOutput)
                .Select(index => (uint)index)
                .GetFreeIndex(out nextIndex, (uint)(input ? MaxInputCount : MaxOutputCount));

            return (int)nextIndex;
        }      
    }

    /// <summary>
    /// Фабрика создания контекстного меню для макроблоков
    /// </summary>
    public sealed class MacroContextCommandFactory
    {
        #region Methods

        /// <summary>
        /// Возвращает экземпляр обработчика <see cref="NCommand"/> для команд документа макроблока <see cref="NDrawingDocument"/>
        /// </summary>
        /// <param name="document">Экземпляр документа макроблока для которого создается обработчик</param>
        internal static System.Collections.Generic.IEnumerable<NCommand> GetDocumentContextCommands(NDrawingDocument document)
        {
            // The method is an iterator, so commands are created only when the caller enumerates
            // it, and each enumeration builds new commands whose handlers capture this document.
            var addInputCmd = new NCommand(
                new NCommandProperties { Text = Resources.MacroAddInput });
            addInputCmd.Click += (a, b) =>
            {
                OnAddElementCmdClick(document, true);
            };
            // Marks the add-input entry as the start of a command group in the menu.
            addInputCmd.Properties.BeginGroup = true;
            addInputCmd.Properties.ImageInfo.Image = Resources.AddInput_16;
            yield return addInputCmd;

            // Создание обработчика для команды "Добавить выход"
            var addOutputCmd = new NCommand(
                new NCommandProperties { Text = Resources.MacroAddOutput });
            addOutputCmd.Properties.ImageInfo.Image = Resources.AddOutput_16;
            addOutputCmd.Click += (a, b) =>
            {
                OnAddElementCmdClick(document, false);
            };
            yield return addOutputCmd;
        }

        /// <summary>
        /// Возвращает экземпляр обработчика <see cref="NCommand"/> для команд контекстного меню элемента
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<NCommand> GetElementContextCommands(Element element)
        {
            var remove = new NCommand(new NCommandProperties
            {
                Text = Owen.ExternalInterfaces.Properties.Resources.Remove
            });
            remove.Properties.ImageInfo.Image = Owen.ExternalInterfaces.Properties.Resources.Delete_16;
            // The handler captures the element the menu was built for, not whichever element is
            // selected at click time.
            remove.Click += (a, b) =>
            {
                OnRemoveElementCmdClick(element);
            };
            yield return remove;
        }

        /// <summary> 
        /// Обработчик события удаления элемента из документа 
        /// </summary> 
        private static void OnRemoveElementCmdClick(Element element)
        {
            // A pin connected to anything is not removed; the user is warned and the diagram stays
            // unchanged.
            if (element.IsPortConnectedAtLeastOne())
            {
                MessageBoxEx.Show(Resources.String198, Brand.Current.AppTitle,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    OwenSystemImages.Exclamation,
                    System.Windows.Forms.Form.ActiveForm, null);
                return;
            }

            NDrawingDocument activeDocument = (NDrawingDocument)element.Document;

            var elementType = element.GetType();

            // Children of the element's exact runtime type are counted, so the last remaining
            // input or output cannot be removed; the message is formatted with 1 as that minimum.
            if (activeDocument.ActiveLayer.Children(new NInstanceOfTypeFilter(elementType)).Count <= 1)
            {
                MessageBoxEx.Show(elementType == typeof(MacroInput) ? string.Format(Resources.MacroInputRemoveError, 1) : string.Format(Resources.MacroOutputRemoveError, 1), Brand.Current.AppTitle,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    OwenSystemImages.Exclamation,
                    System.Windows.Forms.Form.ActiveForm, null);
                return;
            }
            var nodes = new NNodeList(new[] {element});
            var batchAction = new NBatchAction(activeDocument, nodes);
            // The element's protection is set to an empty abilities mask before deletion so the
            // batch delete is not refused by it.
            batchAction.ChangeProtection(new NAbilities(AbilitiesMask.None), false);

            NBatchDelete del = new NBatchDelete(activeDocument, new NNodeList(nodes));
            // If the delete cannot run or does not succeed, the handler returns without resizing
            // the page or marking the macro modified.
            if (del.CanDelete(false) == false || del.Delete(false).Succeeded == false)
                return;

            // The page is fitted to the remaining content so it can shrink after the removal,
            // using fixed size and margin arguments.
            activeDocument.SizeToContent(new NSizeF(20, 100), new NMargins(0));
            activeDocument.SmartRefreshAllViews();
            ((Macro)activeDocument).SetModifiedDocument();
        }

        /// <summary>
        /// Обработчик события добавления элемента в документ 
        /// </summary>      
        private static void OnAddElementCmdClick(NDrawingDocument document, bool addInput)
        {
            try
            {
                // Only InvalidOperationException is caught, which covers the pin limit; refresh
                // and the modified flag are skipped when adding fails.
                InputsOutputsMacroFactory.AddInputOutput(document, addInput);
                document.SmartRefreshAllViews();
                ((Macro)document).SetModifiedDocument();
            }
            catch (System.InvalidOperationException ex)
            {
                MessageBoxEx.Show(ex.Message, Brand.Current.AppTitle,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    OwenSystemImages.Exclamation,
                    System.Windows.Forms.Form.ActiveForm, null);
            }
        }

        #endregion
    }
}
