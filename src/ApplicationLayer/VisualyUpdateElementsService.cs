/*
 * Refreshes how diagram elements look after settings are applied, as a Nevron service whose Status
 * gates all work: updates run only while it is Started. For a document, every Element on the
 * active layer is processed, and a Macro document also has its plugs updated. An element is
 * refreshed only when UpdateFont reports a font change. Conversion blocks then get their standard
 * title and are resized, store and macro blocks are resized, and variable and net-reading blocks
 * are told their font changed.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.Macroes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer
{
    /// <inheritdoc cref="INService" />
    /// <summary>
    /// Обновление вида элементов после применения настроек
    /// </summary>
    internal class VisualyUpdateElementsService : INService
    {
        public void UpdateDocument(DrawingDocument document)
        {
            if (Status != ServiceStatus.Started)
                return;

            UpdateElements(document.ActiveLayer.Nodes.OfType<Element>().ToList());

            if (document is Macro macro)
            {
                  var updater = new MacroPlugUpdater(macro);
                  updater.UpdatePlugs();
            }
        }

        /// <summary>
        /// Keyed by exact runtime type and read in UpdateElementsToFromOlderProjects to restore the
        /// conversion blocks' titles.
        /// </summary>
        private static readonly IDictionary<Type, string> _elementsToTitle = new Dictionary<Type, string>
        {
            [typeof(ElementToBit)] = "x→B",
            [typeof(ElementToInt)] = "x→I",
            [typeof(ElementToFloat)] = "x→F"
        };

        public void UpdateElements(IEnumerable<Element> elements)
        {
            if (Status != ServiceStatus.Started)
                return;

            // The input is copied with ToList before any element is updated.
            elements.ToList().ForEach(UpdateElement);
        }

        public ServiceStatus Status { get; private set; }

        /// <summary>
        /// Pause and Stop both turn updates off. Restart, Resume and Start all just set Started and
        /// carry no other state.
        /// </summary>
        public void Pause() => Status = ServiceStatus.Paused; 

        public object ProvideReference(Type referenceType) => throw new NotSupportedException();

        public void Restart() => Status = ServiceStatus.Started;

        public void Resume() => Status = ServiceStatus.Started;

        public void Start() => Status = ServiceStatus.Started;

        public void Stop() => Status = ServiceStatus.Stopped;

        public string Name { get; set; } = "VisualyUpdateElementsService";

        private static void UpdateElement(Element element)
        {
            // Возвращается истина, если шрифт был изменен и элемент был изменен в другом проекте FBD.
            if (!UpdateFont(element))
                return;

            // ElementConstant is listed explicitly but, like any unmatched type, gets nothing
            // beyond its font change.
            switch (element)
            {
                // Набор блоков, которые могли измениться в размере или форме при обновлении шрифта.
                case ElementToBit _:
                case ElementToInt _:
                case ElementToFloat _:
                    UpdateElementsToFromOlderProjects(element);
                    break;
                
                case ElementStoreFB _:
                case ElementMacro _:
                {
                    // Both kinds of exception are swallowed, so one failing block doesn't stop the
                    // rest of the list from updating.
                    try
                    {
                        element.Resize(0, 0);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // at this point element can return negative NBounds and Resize(0,0) will throw an exception
                    }
                    catch (Exception exc) when (exc is ObsoleteMacroException || exc is MissingMacroTemplateException)
                    {
                        //Если макрос устарел, то его обновлять не нужно.
                    }
                    break;
                }

                case ElementConstant _:
                    break;
                
                // это корректная ситуация, когда нужно только обновить элемент
                case ElementVariable _:
                case ElementNetReading _:
                    element.OnFontChanged();
                    break;
            }
        }

        /// <summary>
        ///  Если текстовый примитив стиля другой, чем требуемый, то инициализирует заново,
        ///  если такой же то ничего не делает.
        /// </summary>
        private static bool UpdateFont(Element element)
        {
            // Texts are checked in order, and the first one already named ElementBlock.FontName
            // ends the scan with false. For example, with texts [other, block font], the first is
            // switched but the element isn't refreshed. Only the font name is compared, not the
            // size. An element with no text primitives returns true.
            if (element.Primitives == null)
                return false;

            foreach (INDiagramElement childElement in element.Primitives)
            {
                if (!(childElement is NTextPrimitive text))
                    continue;
                if (string.Equals(text.Style.TextStyle.FontStyle.Name, ElementBlock.FontName, StringComparison.InvariantCulture))
                    return false;

                text.Style.TextStyle.FontStyle = new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize);
            }

            return true;
        }

        private static void UpdateElementsToFromOlderProjects(Element element)
        {
            // An element without a primitive named "textTitle" is left unchanged. Otherwise the
            // title goes to both the primitive and the element before the resize.
            if (!(element.Primitives.GetChildByName("textTitle") is NTextPrimitive tp))
                return;

            tp.Text = _elementsToTitle[element.GetType()];
            element.Title = tp.Text;
            element.Resize(0, 0);
        }
    }
}
