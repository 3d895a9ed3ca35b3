using System.Diagnostics.CodeAnalysis;
using ProgramRelayFBD.DomainLayer.Behaviors;
using Nevron.UI.WinForm.Controls;
using System.Linq.Expressions;
using ProgramRelayFBD.InfrastructureLayer.Adapters;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer;
using ProgramRelayFBD.ApplicationLayer.ProjectSession;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ProgramRelayFBD.ApplicationLayer.Services;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;

/// <summary>
/// Представитель для таблицы просмотра и редактирования переменных оперативной памяти.
/// </summary>
[SuppressMessage("ReSharper", "ClassCannotBeInstantiated")]
public sealed class VariablesPresenter : VariablesFilterablePresenter
{
    /// <summary>
    /// Инициализирует новый экземпляр
    /// </summary>
    /// <param name="document">Документ проекта.</param>
    /// <param name="pageConfig">Конфигурация формы таблицы переменных.</param>
    /// <param name="saveFileService">Служба сохранения в файл.</param>
    internal VariablesPresenter(DrawingDocument document, VariablesPageConfig pageConfig, ISaveToFileService saveFileService)
        : base(document, pageConfig, saveFileService)
    {
    }

    /// <summary>
    /// Инициализирует таблицу.
    /// </summary>
    /// <param name="dataGrid">Таблица</param> 
    public override void InitiliazeDataGrid<T>(NDataGridView dataGrid)
    {
        // Переопределяем пвсевдоним типа для прикладного логического блока задачи.
        base.InitiliazeDataGrid<RamVariableInfoDecorator>(dataGrid);

        // The device description decides below which columns stay visible.
        var variableModel = _document.DeviceDescription;

        // Получаем колонку "Комментарий".
        var commentCol = dataGrid.Columns["Comment"];

        // Если колонка получена, то установим выравнивание на левый край.
        if (commentCol != null)
        {
            commentCol.CellTemplate.Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
            commentCol.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
        }

        // When the device has retain storage, or Dev is "Macro", the retain and default-value
        // columns stay visible and editable.
        if (DeviceDescription.ExistTypeStorage(variableModel, StorageType.Retain) || string.Equals(variableModel.Dev, "Macro", StringComparison.Ordinal))
        {
            return;
        }

        // Получаем колонку "Энергонезависимость".
        var isRetainColumn = dataGrid.Columns["IsRetain"];

        // Если колонка не получена, то выбрасываем исключение
        if (isRetainColumn == null)
        {
            // The grid must contain these columns; a missing one is treated as a setup error
            // rather than skipped.
            throw new ArgumentException(string.Format(Resources.String539, "IsRetain"));
        }

        // Скрываем колонку "Энергонезависимость". Переусановив атрибут видимости колонки.
        isRetainColumn.Visible = false;
        isRetainColumn.ReadOnly = true;

        // Получаем колонку "Значение по умолчанию".
        var defaultValueColumn = dataGrid.Columns["DefaultValue"];

        // Если колонка не получена, то выбрасываем исключение
        if (defaultValueColumn == null)
        {
            throw new ArgumentException(string.Format(Resources.String539, "DefaultValue"));
        }

        defaultValueColumn.ReadOnly = true;
        defaultValueColumn.Visible = false;
    }

    /// <summary>
    /// Возвращает колонку типа переменной таблицы 
    /// </summary>
    internal DataGridViewComboBoxColumn GetTypeVariableColumn()
    {
        var typeVariableColumn = new DataGridViewComboBoxColumn
        {
            Name = "TypeVariable",
            FlatStyle = FlatStyle.Flat,
            HeaderText = Resources.String195,
            SortMode = DataGridViewColumnSortMode.Automatic
        };

        var model = _document.DeviceDescription;
        // Float and string types are offered only when they carry no browsable attribute or the
        // device supports them. For example, a device without float support gets no float entries.
        typeVariableColumn.DataSource = new List<ComboBoxItem>(ComboBoxItem.GetItems<VariableType>(info => (!Attribute.IsDefined(info, typeof(BrowsableFloatAttribute)) || model.CanFloat) && (!Attribute.IsDefined(info, typeof(BrowsableStringAttribute)) || model.CanString)));

        typeVariableColumn.ValueMember = "Value";
        typeVariableColumn.DisplayMember = "Name";
        typeVariableColumn.DataPropertyName = "TypeVariable";
        return typeVariableColumn;
    }

    /// <summary>
    /// Only RAM variables are listed; network and service descriptors are filtered out by type.
    /// </summary>
    internal IEnumerable<VariableInfo> PagesVariables => _document.GetVariableDescriptors().OfType<VariableInfo>();

    internal override void SaveVariablesToFile()
    {
        // Example: a project named "P1" gives "P1_<DefaultVariables>_<Variables>", with both parts
        // taken from localized resources.
        var fileName = $"{_document.Name}_{Resources.DefaultVariables}_{Resources.Variables}";
        new ExportVariablesToCsvService<VariableInfo>(new RamVariableToCsvConverter()).
            ExportToFile(PagesVariables, fileName, _saveFileService);
    }

    /// <summary>
    /// Добавляет текст для колонки дублирующемуся имени переменной.
    /// </summary>
    /// <param name="rows">Список строк, которые не прошли валидацию.</param>
    /// <param name="errorText">Сообщение об ошибке.</param>
    /// <param name="nameVariableUniqueness">Сервис для валидации уникальности имени.</param>
    internal void SetVariableNameCellErrorText(IEnumerable<DataGridViewRow> rows, string errorText,
        INameVariableUniquenessService nameVariableUniqueness)
    {
        // The check runs over all of the document's variables, not only the given rows, so a clash
        // with a variable outside these rows is still found.
        var listNameVariableNotUniqueness = nameVariableUniqueness
            .Check(_document.ManagerInfoVariables.GetVariables())
            .ToList();

        foreach (DataGridViewRow row in rows)
        {
            var data = (RamVariableInfoDecorator)row.DataBoundItem;
            // Rows whose variable is unique get their error text cleared, so fixed duplicates lose
            // the mark. Each row must be bound to a RamVariableInfoDecorator.
            row.Cells[MVP.BaseViewModel.GetPropertyName(() => data.NameVariable)].ErrorText =
                listNameVariableNotUniqueness.IndexOf(data.InfoVariable) < 0 ? string.Empty : errorText;
        } // foreach
    }
}

/// <summary>
/// Валидация имени переменных сопоставления.
/// </summary>
[SuppressMessage("ReSharper", "ClassCannotBeInstantiated")]
public sealed class MappingParameterNameValidator : ValidationAttribute
{
    /// <summary>
    /// Проверяет имя переменной.
    /// </summary>
    /// <param name="value">Имя переменной.</param>
    /// <param name="validationContext">Контекст проверки.</param>
    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // The validation context must provide the code-page service; without it, validation cannot
        // run and throws.
        var service = (IValidateTextByCodePageService)
                      validationContext.GetService(typeof(IValidateTextByCodePageService)) ??
                      throw new InvalidOperationException();

        try
        {
            service.Validate(value.ToString());
            return ValidationResult.Success;
        }
        catch (FormatException exception)
        {
            // A FormatException from the service becomes a validation error shown to the user
            // instead of a crash.
            return new ValidationResult(exception.Message);
        }
    }
}
