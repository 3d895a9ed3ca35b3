using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Поведение таблицы переменных: какие строки видны, какие ячейки можно править и какой тип
    /// получает новая переменная
    /// </summary>
    public abstract class DataGridBaseBehavior
    {
        private readonly Owen.General.ISpecification<BaseVariableInfo>? _specification;

        private readonly VariableType _preferVariableType;

        /// <summary>
        /// Создает поведение; без спецификации видны все переменные
        /// </summary>
        protected DataGridBaseBehavior(Owen.General.ISpecification<BaseVariableInfo>? specification,
            VariableType preferVariableType)
        {
            _specification = specification;
            _preferVariableType = preferVariableType;
        }

        /// <summary>
        /// Тип, который получает новая переменная таблицы
        /// </summary>
        public VariableType GetPreferVariableType()
        {
            return _preferVariableType;
        }

        /// <summary>
        /// Оставляет видимыми строки, переменные которых удовлетворяют спецификации и фильтру;
        /// пустой фильтр не ограничивает
        /// </summary>
        public void Filter<T>(IFilterable<T> source, Func<T, bool>? filter = null)
            where T : VariableInfoBaseDecorator
        {
            source.Filter(item => (_specification == null || _specification.IsSatisfied(item.InfoVariable))
                                  && (filter == null || filter(item)));
        }

        /// <summary>
        /// Можно ли начать правку ячейки
        /// </summary>
        public bool OnCellBeginEdit(DataGridViewCell cell)
        {
            return !IsReadOnly(cell);
        }

        /// <summary>
        /// Ячейки только для чтения рисуются приглушенным цветом
        /// </summary>
        public void OnCellPainting(DataGridViewCell cell, DataGridViewCellStyle cellStyle, NPalette palette)
        {
            if (IsReadOnly(cell))
            {
                cellStyle.ForeColor = palette.ControlDark;
            }
        }

        /// <summary>
        /// Ячейка только для чтения; по умолчанию править можно все
        /// </summary>
        protected virtual bool IsReadOnly(DataGridViewCell cell)
        {
            return false;
        }
    }
}
