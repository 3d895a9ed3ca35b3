/*
 * Ties a diagram block to a program variable: the block either reads the variable or, when its FB
 * type is StoreVariable, writes it. The nested property class stores only the variable's Guid and
 * looks it up through the drawing document on every read. Setting it records undo history, links
 * the block to the variable's writing element and retypes the attached ports. Compiling pushes a
 * constant holding the variable id and then runs the block method for the FB type. The insert,
 * paste, remove, deserialize, clone and state-load hooks keep the descriptor's reading elements
 * and element links matched to where the block sits.
 */
using Nevron;
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.History;
using Owen.General;
using ProgramRelayFBD.Behaviors;
using ProgramRelayFBD.DomainLayer.Compilers;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Models;
using ProgramRelayFBD.Properties;
using Simulator;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Owen.Compiling;
using Owen.Compiling.Export;
using Owen.ProgrammableRelay;
using Owen.ProgrammableRelay.Attributes;

namespace ProgramRelayFBD
{
    /// <summary>
    /// A variable block whose title text primitive is sized by _textAutoSizeBehavior. Its variable
    /// comes from PropertyElementVar when it lives in a document, or from indexVariable and
    /// typeVariable when it is built only for compiling.
    /// </summary>
    [Serializable]
    internal class ElementVariable : Element, ISimulationIO, IVariableDescriptorContainer
    {
        /// <summary>
        /// Both the title constructor and FromSnapshot reset the block to this width with a height
        /// of 5, so any non-empty size marks the block as created in a document.
        /// </summary>
        internal const float DefaultElementWidth = 10f;

        /// <summary>
        ///   Смещение текста заголовка от границ переменной
        /// </summary>
        public const float SHIFT = 2.5f;

        #region Поля

        /// <summary>
        ///   Версия этого элемента. Начиная с версии 2 - информация о переменной хранится в VariableDescriptor.
        /// </summary>
        protected uint versionElement = 4;

        /// <summary>
        ///   Индекс переменной из ПЛК или Task.
        /// </summary>
        protected int indexVariable;

        /// <summary>
        ///   Тип переменной.
        /// </summary>
        [NonSerialized]
        protected VariableType typeVariable;
        /// <summary>
        /// Only meaningful for StoreVariable blocks. While it is false, the non-document branch of
        /// BuildToProgram emits a Dup and a Pop before storing.
        /// </summary>
        private bool isNotDuplicateStackValue;

        /// <summary>
        ///   Автоподбор размера текста заголовка
        /// </summary>
        protected TextPrimitiveAutoSizeBehavior _textAutoSizeBehavior;

        #endregion

        #region Свойства

        public bool IsNotDuplicateStackValue
        {
            // Every FB type except StoreVariable reports true, so the Dup/Pop step is skipped for
            // those types whatever the field holds.
            get => TypeFB != FB.StoreVariable || isNotDuplicateStackValue;
            set
            {
                // Any assignment on a non-store block throws, even assigning false.
                if (TypeFB != FB.StoreVariable)
                    throw new NotSupportedException(Resources.OnlyStoreVariableCanHaveDuplicateCell);
                isNotDuplicateStackValue = value;
            }
        }

        /// <summary>
        ///   Признак, создан ли был блок в документе. Если блок создавался в документе, то у него была назначена размерность
        ///   блоку.
        /// </summary>
        internal bool IsCreatedToDocument => sizeElement != NSizeF.Empty;

        /// <summary>
        ///   Тип переменной.
        /// </summary>
        internal VariableType TypeVariable => typeVariable;

        /// <summary>
        ///   Индекс переменной из ПЛК или Task.
        /// </summary>
        internal int IndexVariable
        {
            get => indexVariable;
            set => indexVariable = value;
        }
        #endregion

        #region Конструкторы

        public ElementVariable()
        {
        }

        /// <summary>
        /// Leaves sizeElement alone and creates no PropertyElementVar, so BuildToProgram uses
        /// indexVariable and typeVariable set here instead of a descriptor.
        /// </summary>
        internal ElementVariable(int indexVariable, VariableType variableType, FB type)
        {
            // Empty and FunctionBlock are rejected because the compile path creates a global
            // variable of this type.
            if ((variableType == VariableType.Empty) || (variableType == VariableType.FunctionBlock))
                throw new ArgumentNullException(nameof(variableType));

            this.typeFB = type;
            this.indexVariable = indexVariable;
            this.typeVariable = variableType;
        }

        /// <summary>
        ///   Создание нового элемента.
        /// </summary>
        /// <param name="title">Имя элемента.</param>
        /// <param name="type">Тип элемента.</param>
        /// <param name="buildDirector">Класс для обработки создания таблички блока.</param>
        public ElementVariable(string title, FB type, ElementBaseDirector buildDirector)
            : this(title, -1, type)
        {
            // Sizes the block 10 by 5. This makes IsCreatedToDocument true and sends compiling and
            // GetVariableDescriptors through the descriptor.
            _buildDirector = buildDirector;
            sizeElement = new NSizeF(DefaultElementWidth, 5f);
            property = new PropertyElementVar(this);
            // The auto-size box takes the same 10 by 5 size and right-aligns the title text.
            _textAutoSizeBehavior =
                new TextPrimitiveAutoSizeBehavior(new NSizeF(DefaultElementWidth, sizeElement.Height),
                    System.Windows.Forms.HorizontalAlignment.Right);
        }

        /// <summary>
        ///   Создание нового элемента. Данная перегрузка используется для проекта старых версиий.
        /// </summary>
        /// <param name="title">Имя.</param>
        /// <param name="indexVariable">Индекс переменной.</param>
        /// <param name="type">Тип.</param>
        protected ElementVariable(string title, int indexVariable, FB type)
            : base(title, EmptyElementDirector.Instance, new NPointF(0f, 0f), false, type)
        {
            descriptor = Resources.String57;
            typeFB = type;
            this.indexVariable = indexVariable;
        }

        protected ElementVariable(ElementSnapshot snapshot, ElementBaseDirector director)
            : base(snapshot, director)
        {
        }

        /// <summary>
        /// Restores a block from a snapshot. The size is reset to the default 10 by 5 and is not
        /// read from the snapshot. The property is built from the snapshot's variable Guid before
        /// InitializeBySnapshot runs, so the property and the auto-size object exist by the time
        /// that call runs.
        /// </summary>
        internal static ElementVariable FromSnapshot(ElementVariableSnapshot snapshot)
        {
            var newVariableElement = new ElementVariable(snapshot.ElementSnapshot,
                new VariableLoadDirector(ElementBuilder.Instance))
            {
                versionElement = snapshot.Version,
                sizeElement = new NSizeF(DefaultElementWidth, 5f),
            };
            newVariableElement.property = new PropertyElementVar(newVariableElement, snapshot);
            newVariableElement._textAutoSizeBehavior =
                new TextPrimitiveAutoSizeBehavior(newVariableElement.sizeElement,
                    System.Windows.Forms.HorizontalAlignment.Right);
            newVariableElement.InitializeBySnapshot(snapshot.ElementSnapshot,
                new NInteractivityStyle(string.Empty, CursorType.IBeam));
            return newVariableElement;
        }

        /// <summary>
        /// Captures the variable Guid, the version and the ids of linked elements. Linked elements
        /// with no Drawing are dropped, so the snapshot keeps only links that stay inside a
        /// document.
        /// </summary>
        public ElementVariableSnapshot CreateSnapshot()
        {
            var propertyVariable = (PropertyElementVar)property;
            return new ElementVariableSnapshot(CreateElementSnapshot(),
                propertyVariable.VariableUniqueId,
                GetLinkedElements()
                    .Where(BelongToDocument)
                    .Select(item => item.UniqueId),
                versionElement);

            bool BelongToDocument(Element element) => element.Drawing != null;
        }
        #endregion

        #region Методы

        internal override string GetStyleName()
        {
            // Takes the first descriptor, if any. A block outside a document has no descriptor,
            // and a descriptor without IVariableStyleName gives no style; both cases fall back to
            // "WHITE".
            return ((BaseVariableInfo)GetVariableDescriptors().FirstOrDefault() as IVariableStyleName)
                ?.GetVariableStyle() ?? "WHITE";
        }

        /// <summary>
        /// Builds the menu lazily. The properties command always comes first, the
        /// scroll-to-references command only appears when other blocks refer to the same variable,
        /// and the base commands follow.
        /// </summary>
        public override IEnumerable<NCommand> GetContextMenuCommands(Nevron.Diagram.WinForm.NDrawingView view,
            IContextMenuCommandFactory contextMenuCommandFactory)
        {
            var propertiesCommand = new NCommand(new NCommandProperties
            {
                Text = Resources.String641,
                BeginGroup = true
            });
            // Opening properties from the menu goes through the same path as a double-click on the
            // block.
            propertiesCommand.Click += (sender, args) => MouseActionService.HandleDoubleClick(this, view);
            yield return propertiesCommand;

            // Only references from document elements other than this one are counted. A variable
            // used by this block alone gets no scroll command.
            var references = GetVariableDescriptors().First().GetReferences().OfType<VariableReferenceFromDocument>()
                .Where(r => r.Element != this).ToList();

            if (references.Any())
                yield return contextMenuCommandFactory.CreateScrollToVariableReferencesCommand(view.Document,
                    references);

            foreach (var command in base.GetContextMenuCommands(view, contextMenuCommandFactory))
                yield return command;
        }

        public override void OnFontChanged()
        {
            // Single throws unless there is exactly one text primitive. The text is resynced
            // before the auto-size recalculates for the new font.
            NTextPrimitive titlePrimitive = Primitives.Nodes.OfType<NTextPrimitive>().Single();
            if (titlePrimitive.Text != title)
                titlePrimitive.Text = title;
            _textAutoSizeBehavior.RefreshTextPrimitive(titlePrimitive);
        }

        /// <summary>
        ///   Срабатывает при смене значения Title.
        /// </summary>
        protected override void OnTitleChanged()
        {
            // Unlike OnFontChanged, this tolerates a missing primitive, which happens before
            // OnAfterDeserialized adds one. It skips the auto-size refresh when the text is
            // already current.
            NTextPrimitive titlePrimitive = Primitives.Nodes.OfType<NTextPrimitive>().SingleOrDefault();
            if (titlePrimitive == null || titlePrimitive.Text == title)
                return;

            titlePrimitive.Text = title;
            _textAutoSizeBehavior.RefreshTextPrimitive(titlePrimitive);
        }

        /// <summary>
        ///   Срабатывает при смене типа переменной у присоединенных линий.
        /// </summary>
        /// <param name="variableType">Новый тип переменной у присоединенных линий.</param>
        public override void OnVariableTypeChanged(VariableType variableType)
        {
            // Marks the owning macro modified only when this block's property is exposed on the
            // macro and the document really is a Macro.
            if (Property.IsAddToMacroProperty)
                (Document as Macro)?.SetModifiedDocument();
        }

        /// <summary>
        ///   Расчет входных значений при симуляции.
        /// </summary>
        /// <param name="program">Программа с которой ведется симуляция.</param>
        /// <param name="compiler">Компилятор, запустивший симуляцию.</param>
        /// <param name="context">Контекст синхронизации, через который идет симуляция.</param>
        public override void SimulationInput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            // Store blocks take part only in the input pass and all other blocks only in the
            // output pass (see SimulationOutput), so each block runs in exactly one of the two.
            if (typeFB != FB.StoreVariable)
                return;

            base.SimulationInput(program, compiler, context);
        }

        /// <summary>
        ///   Расчет выходных значений при симуляции.
        /// </summary>
        /// <param name="program">Программа с которой ведется симуляция.</param>
        /// <param name="compiler">Компилятор, запустивший симуляцию.</param>
        /// <param name="context">Контекст синхронизации, через который идет симуляция.</param>
        public override void SimulationOutput(ProgramCode program, ICompiler compiler, ISynchronizationContext context)
        {
            if (typeFB == FB.StoreVariable)
                return;

            base.SimulationOutput(program, compiler, context);
        }

        /// <summary>
        ///   Метод, вызываемый после симуляции по нажатию паузы.
        /// </summary>
        public override void DefreezeState()
        {
            base.DefreezeState();
            // Pausing returns the block to its default state after the base has unfrozen it.
            SetDefaultState();
        }

        /// <summary>
        ///   Построение элемента для компилятора.
        /// </summary>
        /// <param name="program">Код программы.</param>
        /// <param name="compiler">Компилятор, запустивший симуляцию.</param>
        /// <param name="context">Контекст синхронизации, через который идет симуляция.</param>
        protected override void BuildToProgram(ProgramCode program, ICompiler compiler,
            ISynchronizationContext context)
        {
            // Has two paths. A document block resolves its variable through the descriptor; a
            // code-built block looks up or creates the variable by indexVariable.
            Stack stack = program.Stack;
            BaseVariable variable;
            if (IsCreatedToDocument)
            {
                var varInfo = GetProperty<PropertyElementVar>(this).VariableDescriptor;
                try
                {
                    // Any failure while resolving the real variable becomes a compile error on
                    // this block, carrying the message of the innermost exception.
                    variable = varInfo.GetRealVariable(program);
                }
                catch (Exception exp)
                {
                    throw new CompilerException(exp.GetBaseException().Message, new INNode[] { this }, ClassError.Error);
                }

                // With no real variable, a descriptor that has no writing element gives a warning.
                // If a writer exists, the block quietly emits nothing.
                if (variable == null)
                {
                    if (varInfo.WritingElement == null)
                        throw new CompilerException(Resources.String557, new INNode[] { this }, ClassError.Warning);
                    return;
                }

                // The constant carrying the variable id is built before the FB block method is
                // invoked with the same variable.
                var constElement =
                    ConstantElement<int>.Create(TypeFB, variable.Id);

                constElement.Build(program, compiler, context);
                Methods.Blocks[TypeFB](program, variable);
            }
            else
            {
                // Only a store block with IsNotDuplicateStackValue false reaches this Dup/Pop
                // pair; every other block type skips it through the getter.
                if (!IsNotDuplicateStackValue)
                {
                    Owen.Compiling.DupBuilder.Build(program, null);
                    Methods.Blocks[FB.Pop](program);
                }

                // An existing variable is reused by index. Otherwise a global one of typeVariable
                // is created; for example, index 3 with no variable yet creates global variable 3.
                variable = (program.GetVariable(indexVariable) ?? program.CreateVariable(indexVariable,typeVariable, StorageType.Global));
                ConstantElement<int>.Create(TypeFB, variable.Id).Build(program, compiler, context);
                Methods.Blocks[TypeFB](program, variable);
            }
        }

        protected sealed override void OnAfterDeserialized()
        {
            // Older serialized blocks may lack the title primitive. It is rebuilt at the top-left
            // corner, 2.5 narrower than the block (10 - 2.5 = 7.5 at the default width), in black
            // left/top-aligned text.
            if (GetTitlePrimitive() == null)
            {
                NPrimitiveModelCollection primitiveNodes = Primitives;
                var title = new NTextPrimitive(Title,
                    new NRectangleF(pointTopLeft.X, pointTopLeft.Y, sizeElement.Width - SHIFT, sizeElement.Height))
                {
                    Style = new NStyle
                    {
                        TextStyle = new NTextStyle(new NFontStyle(ElementBlock.FontName, ElementBlock.FontSize),
                            System.Drawing.Color.Black)
                        {
                            StringFormatStyle = { HorzAlign = HorzAlign.Left, VertAlign = VertAlign.Top }
                        }
                    },
                    Name = NameTitlePrimitive
                };
                primitiveNodes.AddChild(title);
            }

            // The primitive must exist before this step, because CompatibilityOldProjects reads
            // the single text primitive. Versions 0 and 1 are raised to 2, not to the current
            // default of 4.
            if (versionElement < 2)
            {
                CompatibilityOldProjects();
                versionElement = 2;
            }

            // Runs after any upgrade so the descriptor lists this block as a reader once the block
            // is deserialized.
            RestoreVariableReference();
        }

        /// <summary>
        ///   Восстановления ссылки на переменную.
        /// </summary>
        protected internal virtual void RestoreVariableReference()
        {
            // Skips blocks the descriptor already references, so repeated deserialization does not
            // add duplicate reading entries.
            BaseVariableInfo varInfo = ((PropertyElementVar)property).VariableDescriptor;
            if (varInfo.GetReferences().Any(item => item.EqualsTarget(this)))
                return;

            varInfo.AddReadingElement(this, nameof(PropertyElementVar.VariableDescriptor));
        }

        /// <summary>
        ///   Метод для взаимодействия со старыми проектами, для адаптации блоков FbLoadVariable и FbStoreVariable
        ///   к изменениям.
        /// </summary>
        protected internal virtual void CompatibilityOldProjects()
        {
            // Copies the title from the primitive. Single throws unless exactly one text primitive
            // exists.
            title = Primitives.Nodes.OfType<NTextPrimitive>().Single().Text;
        }

        /// <summary>
        ///   Действие, выполняющееся после вставки элемента в документ. Вызывается методом OnInsertedNode.
        /// </summary>
        public sealed override async Task OnInsertedElement(IInitializeElementService initializeElementService)
        {
            // Стиль отвечающий за наследование границ видимо наследуется и сбрасывается,
            // поэтому пришлось его явно назначить.
            var style = Style;
            // The inherited stroke style is cleared before insertion so the block does not keep
            // borders carried over from its parent style.
            if (style != null && style.StrokeStyle != null)
                style.StrokeStyle = null;

            // The base insertion is awaited first. After it the descriptor is linked and the title
            // primitive resynced, since the title may have changed during linking.
            await TaskExtension.WithAggregatedExceptions(base.OnInsertedElement(initializeElementService));
            OnVariableInsertedToDocument();
            OnTitleChanged();
        }

        /// <summary>
        ///   Действие, выполняющееся после вставки элемента в документ. Вызывается методом OnInsertedNode.
        /// </summary>
        protected virtual void OnVariableInsertedToDocument()
        {
            PropertyElementVar propertyElementVar = (PropertyElementVar)property;
            BaseVariableInfo varInfo = propertyElementVar.VariableDescriptor;
            var elementLoadService = ElementLoadService.Instance;
            try
            {
                // Refusal is signalled by InvalidOperationException. On refusal the Guid is
                // cleared, so the property then resolves to EmptyVariableInfo and no link is made.
                elementLoadService.CanChangeVariableDescriptor(this, varInfo);
            }
            catch (InvalidOperationException)
            {
                propertyElementVar.ResetLinkWithVariableDescriptor();
                return;
            }

            // Registers this block with the descriptor under the VariableDescriptor property name,
            // the same name RestoreVariableReference uses.
            elementLoadService.LinkVariableDescriptorWithElement(varInfo, this,
                Owen.General.ExtensionMethods.GetPropertyName(() => ((PropertyElementVar)property).VariableDescriptor));
        }

        /// <summary>
        /// Обработка скопированного экземпляра элемента.
        /// Используется при вставке в другой документ
        /// </summary>
        internal sealed override void OnPastedToDocument()
        {
            OnVariablePastedToDocument();
        }

        /// <summary>
        /// After a paste, every link copied from the source is dropped and only the link to the
        /// variable's writing element is rebuilt.
        /// </summary>
        protected virtual void OnVariablePastedToDocument()
        {
            var varInfo = ((PropertyElementVar)property).VariableDescriptor;
            if (varInfo == null)
                return;

            UnlinkFromAllElements();
            LinkWithElement(varInfo.WritingElement);
        }

        /// <summary>
        /// Вызывается при удалении с поверхности
        /// </summary>
        internal override void OnRemovingElement()
        {
            // The base removal runs first. The block then leaves the descriptor's readers and its
            // writer's links, and the drawing is flagged so the program is rebuilt.
            base.OnRemovingElement();
            OnRemovingVariableElement();
            (Drawing as DrawingDocument)?.SetNeedUpdateProgram();
        }

        protected virtual void OnRemovingVariableElement()
        {
            var varInfo = ((PropertyElementVar)property).VariableDescriptor;
            varInfo.RemoveReadingElement(this);
            UnlinkFromElement(varInfo.WritingElement);
        }

        /// <summary>
        ///   Получение элементов для анализа.
        /// </summary>
        /// <param name="data">Данные компилятора.</param>
        protected override IEnumerable GetLinkedElementsForAnalise(DataCompiler data)
        {
            // Yields at most one element: the variable's writing block, when the analysis must
            // visit it from this reader.
            if (!(property is PropertyElementVar currentVariableProp))
                yield break;

            var variableDescriptor = currentVariableProp.VariableDescriptor;
            Element Element = currentVariableProp.VariableDescriptor.WritingElement;

            // Stops when there is no writer. For a non-virtual descriptor it also stops when the
            // variable is retained, the writer is no longer pending, or the writer stores after
            // loading. Virtual descriptors skip those three checks.
            if (Element == null || !variableDescriptor.IsVirtual &&
                (variableDescriptor.IsRetain || IsElementAnalyzed(data, Element) ||
                 ((ElementVarSTORE.PropertyElementSTORE)Element.Property).StoreMode == StoreMode.AfterLoading))
                yield break;

            // Removing the writer from the end-of-cycle list before yielding it means the writer
            // is handed out once even when several readers share it.
            data.RemoveFromEndOfCycle(Element);
            yield return Element;
        }

        private static bool IsElementAnalyzed(DataCompiler dataCompiler, Element element)
        {
            // True when the element is absent from the end-of-cycle list, that is, no longer
            // pending.
            return dataCompiler.GetElementsFromEndOfCycle().ToList().IndexOf(element) < 0;
        }

        /// <summary>
        ///   Возвращает строковое представление.
        /// </summary>
        /// <returns>Строковое представление элемента.</returns>
        public override string ToString()
        {
            return String.Concat(Resources.LoadFromVariableBlock, " ", title);
        }
        #endregion

        #region Реализация IVariableContainer

        /// <summary>
        /// Yields nothing until the block has a size, so callers such as GetStyleName see no
        /// descriptor for code-built blocks.
        /// </summary>
        public virtual IEnumerable<IVariableDescriptor> GetVariableDescriptors()
        {
            if (IsCreatedToDocument)
                yield return ((PropertyElementVar)property).VariableDescriptor;
        }

        /// <summary>
        /// The property name is not used; the single descriptor slot is always the one set.
        /// </summary>
        public virtual void SetVariableDescriptor(string propertyName, IVariableDescriptor variableDescriptor)
        {
            ((PropertyElementVar)property).VariableDescriptor = (BaseVariableInfo)variableDescriptor;
        }
        #endregion

        #region Методы авто отключения

        internal override BaseDisconnectBehavior GetDisconnectBehavior()
        {
            // Builds the disconnect behavior on the first call and reuses the cached instance
            // after that.
            if (_disconnectBehavior != null)
                return _disconnectBehavior;
            var pr = (PropertyElementVar)property;
            return _disconnectBehavior = new VariableDisconnectBehavior(this,
                MVP.BaseViewModel.GetPropertyName(() => pr.VariableDescriptor));
        }
        #endregion

        /// <summary>
        ///   Возвращает копию объекта.
        /// </summary>
        /// <returns>Копия объекта.</returns>
        public override object Clone()
        {
            // The copy starts with an empty title and a synced primitive, and shows a name only
            // once it is linked again.
            var newVariableBlock = (ElementVariable)base.Clone();

            newVariableBlock.title = string.Empty;
            newVariableBlock.OnTitleChanged();

            return newVariableBlock;
        }

        /// <summary>
        ///   Применяет состояние, сохраненное ранее.
        /// </summary>
        /// <param name="memento">Сохраненное состояние.</param>
        protected internal sealed override void LoadElementState(StateMemento memento)
        {
            // The base state is restored first; the variable-specific state, which may blank the
            // title, is applied after it.
            base.LoadElementState(memento);
            LoadVariableState(memento);
        }

        protected virtual void LoadVariableState(StateMemento memento)
        {
            var varDescriptor = ((PropertyElementVar)property).VariableDescriptor;
            // When the restored descriptor is empty, the title is cleared and the primitive
            // updated. Otherwise the title is left as the base restored it.
            if (varDescriptor == null || varDescriptor.IsEmpty)
            {
                title = string.Empty;
                OnTitleChanged();
                return;
            }
        }

        /// <summary>
        /// Возвращает содержимое для тултипов
        /// </summary>
        protected override string GetToolTipContent()
        {
            // Starts from the block comment passed through ToHtml. Throws
            // InvalidOperationException when the main view provides no simulation service.
            PropertyElementVar var = (PropertyElementVar)GetProperties();
            var result = new System.Text.StringBuilder((var.Comment?.ToString()).ToHtml());
            if ((Drawing?.GetMainView()?.GetServiceOfType(typeof(DrawingSimulationService)) as
                DrawingSimulationService ?? throw new InvalidOperationException()).Enabled &&
                !var.VariableDescriptor.IsVirtual)
            {
                // The simulation note is appended only while simulation is enabled and the
                // variable is not virtual. A blank line separates it from a non-empty comment.
                if (result.Length > 0)
                    result.Append("<br/><br/>");
                result.Append("<font color='MediumBlue'><i>" + Resources.String644 + "</i></font>");
            }

            return result.ToString();
        }

        /// <summary>
        /// Количество ссылок для вывода
        /// </summary>
        protected override int GetOutputCount() => 1;

        #region Реализация ISimulationIO

        /// <summary>
        /// Инициализации процесса взаимодействия с объектом в режиме симуляции
        /// </summary>
        public void InitializeIO(BaseCompiler compiler)
        {
        }

        /// <summary>
        /// Завершение процесса взаимодействия с объектом в режиме симуляции
        /// </summary>
        public void DeinitializeIO()
        {
            // Ending simulation exchange puts the block back to its default state; InitializeIO
            // and ResetIO do nothing.
            SetDefaultState();
        }

        /// <summary>
        /// Обработка свойств обмена при запуске симуляции
        /// </summary>
        /// <param name="compiler">Компилятор для проведения симуляции</param>
        public virtual void ResetIO(BaseCompiler compiler)
        {
        }
        #endregion

        /// <summary>
        /// Описывает свойства переменных
        /// </summary>
        [Serializable]
        internal class PropertyElementVar : Element.PropertyElement, IElementVariableProperty, IDisposable
        {
            /// <summary>
            /// The name under which this block registers with a descriptor when linking.
            /// </summary>
            internal const string VariableDescriptorPropertyName = nameof(VariableDescriptor);

            #region Свойства

            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String538))]
            [System.ComponentModel.Editor(typeof(VariableEditor), typeof(System.Drawing.Design.UITypeEditor))]
            [NoMacro]
            public BaseVariableInfo VariableDescriptor
            {
                get
                {
                    // Every read resolves the stored Guid through the block's DrawingDocument. A
                    // missing element, a non-DrawingDocument drawing or an unknown id all give
                    // EmptyVariableInfo, never null.
                    if (element == null)
                        return EmptyVariableInfo.Instance;
                    if (!(element.Drawing is DrawingDocument doc))
                        return EmptyVariableInfo.Instance;
                    return (BaseVariableInfo)doc.GetVariableDescriptor(idVariable) ?? EmptyVariableInfo.Instance;
                }
                set
                {
                    // The changing hook runs while idVariable still holds the old Guid, so it can
                    // detach from the old descriptor. The changed hook then reads the new one.
                    if (!OnVariableDescriptorChanging(value))
                        return;
                    idVariable = value.UniqueId;
                    OnVariableDescriptorChanged();
                }
            }

            private bool ShouldSerializeVariableDescriptor()
            {
                // The Guid is serialized only when it resolves to a real descriptor.
                return VariableDescriptor != EmptyVariableInfo.Instance;
            }

            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String195))]
            [System.ComponentModel.TypeConverter(typeof(Owen.ExternalInterfaces.TypeConverters.EnumTypeStandartValuesConverter))]
            [DependentBrowsable(NameProperty = "VariableDescriptor.TypeVariable", Value = VariableType.Empty,
                IsNegative = true)]
            [System.ComponentModel.ReadOnly(true)]
            [NoMacro]
            public VariableType ValueType
            {
                // The grid shows the type read-only; values are read from and written to the
                // shared descriptor.
                get => VariableDescriptor.TypeVariable;
                set => VariableDescriptor.TypeVariable = value;
            }

            /// <summary>
            /// Not serialized, because the type lives on the shared descriptor.
            /// </summary>
            private bool ShouldSerializeValueType() => false;

            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String346))]
            [MyDescription(nameof(Resources.String347))]
            [System.ComponentModel.TypeConverter(typeof(BooleanTypeConverter))]
            [DependentBrowsable(NameProperty = "VariableDescriptor.TypeVariable", Value = VariableType.Empty,
                IsNegative = true)]
            [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
            [NoMacro, BrowsableOfRetain]
            [DeviceBrowsable(ContainersVersion = 2, IsNegative = true)]
            public bool IsRetain
            {
                get => VariableDescriptor.IsRetain;
                set
                {
                    // Changing retention alters how the program is built, so the main form is
                    // flagged to rebuild it.
                    VariableDescriptor.IsRetain = value;
                    Program.MainForm.SetNeedUpdateProgram();
                }
            }

            /// <summary>
            /// Retention is stored on the descriptor, not in the property.
            /// </summary>
            private bool ShouldSerializeIsRetain() => false;

            [MyCategory(nameof(Resources.String55))]
            [MyDisplayName(nameof(Resources.String260))]
            [MyDescription(nameof(Resources.String261))]
            [System.ComponentModel.TypeConverter(typeof(ValueTypeConverter))]
            [DependentBrowsable(NameProperty = "IsRetain", Value = true)]
            [BrowsableOfRetain]
            public ValuePropertyEx DefaultValue
            {
                get => VariableDescriptor.DefaultValue;
                // The descriptor takes the holder the grid hands, which counts the edit only when the getter then returns it.
                set => VariableDescriptor.DefaultValue = value;
            }

            /// <summary>
            /// The default value belongs to the descriptor and is not serialized here.
            /// </summary>
            private bool ShouldSerializeDefaultValue() => false;

            /// <summary>
            ///   Уникальный идентификатор BaseVariableInfo.
            /// </summary>
            [System.ComponentModel.Browsable(false)]
            [NoMacro]
            public Guid VariableUniqueId => idVariable;


            [NonSerialized]
            private bool disposed;

            /// <summary>
            /// The only stored link to a variable. Guid.Empty means unlinked and resolves to
            /// EmptyVariableInfo.
            /// </summary>
            private Guid idVariable;
            #endregion

            /// <summary>
            ///   Конструктор свойства.
            /// </summary>
            public PropertyElementVar() { }

            internal PropertyElementVar(Element element)
                : base(element)
            {
            }

            internal PropertyElementVar(Element element, ElementVariableSnapshot elementSnapshot)
                : base(element, elementSnapshot.ElementSnapshot)
            {
                // Restores the variable link from the snapshot without going through the setter,
                // so no history is recorded and no linking is done.
                this.idVariable = elementSnapshot.VariableInfoUId;
            }

            #region Методы

            public override void AttachToEvents()
            {
                base.AttachToEvents();
                // Edits to the block comment are pushed to the shared variable descriptor.
                comment.Event.ValueChanged += comment_ValueChanged;
            }

            private void comment_ValueChanged(object source, EventArgs args)
            {
                BaseVariableInfo varInfo = VariableDescriptor;
                // Edits made while unlinked stay on the block and are not written to
                // EmptyVariableInfo.
                if (varInfo != EmptyVariableInfo.Instance)
                    varInfo.Comment = comment.ToString();
            }

            public override void DetachFromEvents()
            {
                // Unsubscribes before the base detaches, mirroring the order of AttachToEvents.
                comment.Event.ValueChanged -= comment_ValueChanged;
                base.DetachFromEvents();
            }

            public override object Clone()
            {
                var newProp = (PropertyElementVar)base.Clone();

                // The copy keeps the same Guid, so it refers to the same variable until paste
                // handling relinks it.
                newProp.idVariable = idVariable;
                return newProp;
            }

            /// <summary>
            /// Отвязывает свойство от дескриптора переменной
            /// </summary>
            internal void ResetLinkWithVariableDescriptor()
            {
                // Clears only the Guid; it does not touch descriptor references or element links.
                idVariable = Guid.Empty;
            }

            private bool OnVariableDescriptorChanging(BaseVariableInfo newVariable)
            {
                BaseVariableInfo oldVariable = VariableDescriptor;
                var elementLoadService = ElementLoadService.Instance;
                // A disallowed change throws here, before the old descriptor is touched; the
                // method has no false return path.
                elementLoadService.CanChangeVariableDescriptor(element, newVariable);
                // Detaches the element from the old descriptor before the Guid changes, while the
                // old descriptor can still be resolved.
                elementLoadService.RemoveElementFromVariableDescriptor(element, oldVariable);
                var document = element.Drawing;
                if (document != null)
                {
                    HistoryManager recordAction = (HistoryManager)document.GetServiceOfType(typeof(HistoryManager));
                    if (recordAction != null)
                    {
                        // Opens a group transaction only when none is active, so this change joins
                        // any group the caller already started.
                        if (!recordAction.StartedGroup)
                        {
                            recordAction.StartTransaction(() => new GroupAction("VariableDescriptor Changed", document));
                        }

                        // Records the old descriptor so undo can restore it through the
                        // VariableDescriptor property.
                        recordAction.Record(() => new PropertyChangedAction(this, new StateProperty(MVP.BaseViewModel.GetPropertyName(() => VariableDescriptor), oldVariable), document, true));
                    }
                }

                return true;
            }

            private void OnVariableDescriptorChanged()
            {
                BaseVariableInfo varInfo = VariableDescriptor;
                // A block with no ports gets an empty collection, which makes the retyping loop do
                // nothing.
                NPortCollection portCollection = element.Ports ?? new NPortCollection();
                var document = element.Drawing;

                ElementVariable variableElement = (ElementVariable)element;
                // Linking returns the variable type that is then stored on the block and on every
                // port.
                VariableType variableType = ElementLoadService.Instance.LinkVariableDescriptorWithElement(varInfo, element, VariableDescriptorPropertyName);
                Element writeElement = varInfo.WritingElement;
                // The writing element is selected only when LinkWithElement reports true.
                if (element.LinkWithElement(writeElement))
                    writeElement.Select(true);
                variableElement.typeVariable = variableType;

                foreach (PortConnection port in portCollection)
                    port.TypeLine = variableType;

                // The block comment is overwritten with the descriptor's comment.
                comment.Value = varInfo.Comment;

                // Only a view hosted in an IFormView is notified of the property change; the block
                // is refreshed either way.
                IFormView parentForm = document?.GetMainView()?.GetParents().OfType<IFormView>().FirstOrDefault();
                if (parentForm != null)
                    OnPropertyChanged(parentForm);
                
                Refresh();
            }

            [Obsolete("Устаревшее. Не удалено для поддержки старых проектов.")]
            private void refVariable_ValueChanged(object source, EventArgs args)
            {
            }

            internal override sealed bool IsBrowsableProperty(System.Reflection.PropertyInfo prInfo)
            {
                // Service variables hide IsRetain; every other property defers to the base rule.
                return (!(VariableDescriptor is ServiceVariableInfo) || prInfo.Name != nameof(IsRetain)) && base.IsBrowsableProperty(prInfo);
            }

            internal void SetVariableId(Guid variableId)
            {
                idVariable = variableId;
            }

            public void Dispose()
            {
                // Repeat calls return early, so events are detached only once.
                if (disposed) 
                    return;

                DetachFromEvents();
                disposed = true;
            }
            #endregion
        }
    }
}
