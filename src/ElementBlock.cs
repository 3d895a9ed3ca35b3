using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Функциональный блок схемы: элемент с номером (идентификатором), уникальным среди блоков одного типа в документе.
    /// Номер показывается в надписи блока после его заголовка.
    /// </summary>
    [Serializable]
    public abstract class ElementBlock : Element
    {
        /// <summary>
        /// Шрифт надписей блоков.
        /// </summary>
        internal const string FontName = "Arial";

        /// <summary>
        /// Размер шрифта надписей блоков.
        /// </summary>
        internal const float FontSize = 8f;

        /// <summary>
        /// Заголовок, к которому приписывается номер блока.
        /// </summary>
        protected string title_id;

        protected ElementBlock()
        {
        }

        /// <summary>
        /// Инициализирует блок
        /// </summary>
        /// <param name="title">Наименование блока</param>
        /// <param name="buildDirector">Мастер сборки</param>
        /// <param name="pointTopLeft">Левый верхний угол блока</param>
        /// <param name="isInvertOutput">Должно ли быть инвертированное выходное окно</param>
        /// <param name="type">Тип функционального блока</param>
        protected ElementBlock(string title, ElementBaseDirector buildDirector, NPointF pointTopLeft,
            bool isInvertOutput, FB type = FB.None)
            : base(title, buildDirector, pointTopLeft, isInvertOutput, type)
        {
            title_id = title;
        }

        /// <summary>
        /// Восстанавливает блок из снимка вместе с его номером.
        /// </summary>
        protected ElementBlock(ElementBlockSnapshot snapshot, ElementBaseDirector buildDirector)
            : base(snapshot.ElementSnapshot, buildDirector)
        {
            title_id = snapshot.ElementSnapshot.Title;
            identificator = snapshot.Identificator;
        }

        /// <summary>
        /// Тип блока, по которому ведётся нумерация в документе.
        /// </summary>
        public virtual string NameType => GetType().Name;

        /// <summary>
        /// Имена переменных блока, которые записывает элемент сохранения значения в ФБ.
        /// </summary>
        public virtual List<string> StoreVariableFbNames => null;

        /// <summary>
        /// Имена переменных блока, которые читает элемент загрузки значения из ФБ.
        /// </summary>
        public virtual List<string> LoadVariableFbNames => null;

        /// <summary>
        /// Номера блоков этого типа в документе, где стоит блок; null, если блок не на схеме или тип в документе не заведён.
        /// </summary>
        protected IDictionary<int, Element> IdentificatorsCollection
        {
            get
            {
                if (!(Document is DrawingDocument document))
                    return null;
                document.ListTypesWithIdentificator.TryGetValue(NameType, out var collection);
                return collection;
            }
        }

        public ElementBlockSnapshot CreateElementBlockSnapshot()
        {
            return new ElementBlockSnapshot(CreateElementSnapshot(), identificator);
        }

        /// <summary>
        /// Заносит блок в номера его типа: блок сохраняет свой номер, если тот свободен, иначе получает наименьший свободный.
        /// </summary>
        public virtual void AddIdentificatorToCollection()
        {
            var collection = IdentificatorsCollection;
            if (collection == null)
            {
                var document = (DrawingDocument)Document;
                collection = new SortedDictionary<int, Element>();
                document.ListTypesWithIdentificator[NameType] = collection;
            }

            if (identificator <= 0 || (collection.TryGetValue(identificator, out var owner) && !ReferenceEquals(owner, this)))
                identificator = GetNextIdentificator((SortedDictionary<int, Element>)collection);
            if (identificator > 0)
                collection[identificator] = this;
            UpdateIdentificatorText();
        }

        /// <summary>
        /// Задаёт блоку номер и занимает его в номерах типа.
        /// </summary>
        internal void SetIdentificator(int value)
        {
            var collection = IdentificatorsCollection;
            if (collection != null)
            {
                if (collection.TryGetValue(identificator, out var owner) && ReferenceEquals(owner, this))
                    collection.Remove(identificator);
                collection[value] = this;
            }
            identificator = value;
            UpdateIdentificatorText();
        }

        /// <summary>
        /// Создаёт экземпляр функционального блока в программе.
        /// </summary>
        internal virtual FunctionalBlockInstance CreateAlternateBlock(ProgramCode program, bool isShareData)
        {
            return program.CreateBlockInstance(this, TypeFB);
        }

        public override async Task OnInsertedElement(IInitializeElementService initializeElementService)
        {
            await base.OnInsertedElement(initializeElementService);
            AddIdentificatorToCollection();
        }

        internal override void OnRemovingElement()
        {
            base.OnRemovingElement();
            var collection = IdentificatorsCollection;
            if (collection != null && collection.TryGetValue(identificator, out var owner) && ReferenceEquals(owner, this))
                collection.Remove(identificator);
        }

        internal override void BuildElement(ElementBaseDirector buildDirector)
        {
            base.BuildElement(buildDirector);
            UpdateIdentificatorText();
        }

        protected override void OnTitleChanged()
        {
            title_id = Title;
            UpdateIdentificatorText();
            base.OnTitleChanged();
        }

        private void UpdateIdentificatorText()
        {
            if (Primitives?.GetChildByName(NameIdentificatorPrimitive) is NTextPrimitive text)
                text.Text = identificator > 0 ? (title_id ?? Title) + identificator : title_id ?? Title;
        }
    }
}
