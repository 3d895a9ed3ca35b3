namespace ProgramRelayFBD.Properties {
    using System;
    
    
    public partial class Resources {
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 99.
        /// </summary>
        public static string String99 {
            get {
                return ResourceManager.GetString("String99", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип.
        /// </summary>
        public static string StringType {
            get {
                return ResourceManager.GetString("StringType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение не может содержать пробелы.
        /// </summary>
        public static string StringValueContainsSpace {
            get {
                return ResourceManager.GetString("StringValueContainsSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Успешно.
        /// </summary>
        public static string Successfull {
            get {
                return ResourceManager.GetString("Successfull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Синхронизировать.
        /// </summary>
        public static string Synchronize {
            get {
                return ResourceManager.GetString("Synchronize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Синхронизировать дату и время.
        /// </summary>
        public static string SynchronizeDateAndTimeWithComputer {
            get {
                return ResourceManager.GetString("SynchronizeDateAndTimeWithComputer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Синхронизировать дату и время с компьютером.
        /// </summary>
        public static string SynchronizeDescription {
            get {
                return ResourceManager.GetString("SynchronizeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SyncPlugs_16 {
            get {
                object obj = ResourceManager.GetObject("SyncPlugs_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Память признаков.
        /// </summary>
        public static string SystemRamPanelText {
            get {
                return ResourceManager.GetString("SystemRamPanelText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вкладка с переменными системной памяти:
        ///Флаг A - Меняет систему;
        ///Флаг S - Записан в систему ;
        /// </summary>
        public static string SystemRamPanelToolTip {
            get {
                return ResourceManager.GetString("SystemRamPanelToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Системная память признаков.
        /// </summary>
        public static string SystemRamToolTipMessage {
            get {
                return ResourceManager.GetString("SystemRamToolTipMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Системная память признаков - вкладка визуализации.
        /// </summary>
        public static string SystemRamWithVizualizationToolTipMessage {
            get {
                return ResourceManager.GetString("SystemRamWithVizualizationToolTipMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Энергонезависимая память команд пользователя.
        /// </summary>
        public static string SystemRetainCommandText {
            get {
                return ResourceManager.GetString("SystemRetainCommandText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Энергонезависимая память признаков.
        /// </summary>
        public static string SystemRetainPanelText {
            get {
                return ResourceManager.GetString("SystemRetainPanelText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вкладка с переменными энергонезависимой памяти:
        ///Флаг A - Меняет систему;
        ///Флаг P - Запрещены запись, чтение из сети.
        /// </summary>
        public static string SystemRetainPanelTooltip {
            get {
                return ResourceManager.GetString("SystemRetainPanelTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку с адресом электронной почты технической поддержки.
        /// </summary>
        public static string TechnicalSupportEmailAddress {
            get {
                return ResourceManager.GetString("TechnicalSupportEmailAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текст.
        /// </summary>
        public static string TextBlock {
            get {
                return ResourceManager.GetString("TextBlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текст содержит больше 8 символов.
        /// </summary>
        public static string TextContainsMore8Symbols {
            get {
                return ResourceManager.GetString("TextContainsMore8Symbols", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Плитка.
        /// </summary>
        public static string Tile {
            get {
                return ResourceManager.GetString("Tile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Описание таймера отсутствует.
        /// </summary>
        public static string TimeContainerDescriptionMissing {
            get {
                return ResourceManager.GetString("TimeContainerDescriptionMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заголовок проекта.
        /// </summary>
        public static string TitleProject {
            get {
                return ResourceManager.GetString("TitleProject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить?.
        /// </summary>
        public static string ToDelete {
            get {
                return ResourceManager.GetString("ToDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Точность.
        /// </summary>
        public static string Tolerance {
            get {
                return ResourceManager.GetString("Tolerance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перетащите переменную из таблицы переменных.
        /// </summary>
        public static string ToolTipDragDropVariable {
            get {
                return ResourceManager.GetString("ToolTipDragDropVariable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Если переменная является выходом DI, DO или AO, то она должна быть из памяти признаков (системной или энергонезависимой).
        /// </summary>
        public static string TooltipDragDropVariableOutput {
            get {
                return ResourceManager.GetString("TooltipDragDropVariableOutput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Макрос с заголовком null.
        /// </summary>
        public static string TreeNodeOnlineMacroIsNull {
            get {
                return ResourceManager.GetString("TreeNodeOnlineMacroIsNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заголовок макроса с сетевым устройством null.
        /// </summary>
        public static string TreeNodeOnlineNetDeviceIsNull {
            get {
                return ResourceManager.GetString("TreeNodeOnlineNetDeviceIsNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon tunning {
            get {
                object obj = ResourceManager.GetObject("tunning", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выключить режим &apos;Онлайн&apos;.
        /// </summary>
        public static string TurnOffOnlineMode {
            get {
                return ResourceManager.GetString("TurnOffOnlineMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включить режим &apos;Онлайн&apos;.
        /// </summary>
        public static string TurnOnOnlineMode {
            get {
                return ResourceManager.GetString("TurnOnOnlineMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип.
        /// </summary>
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Макро-элемент не присоединен.
        /// </summary>
        public static string UnattachedMacroElement {
            get {
                return ResourceManager.GetString("UnattachedMacroElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внешний ресурс вне списка авторизованных каталогов.
        /// </summary>
        public static string UnAutorizedDirectory {
            get {
                return ResourceManager.GetString("UnAutorizedDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Undo_16 {
            get {
                object obj = ResourceManager.GetObject("Undo_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Undo_24 {
            get {
                object obj = ResourceManager.GetObject("Undo_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестная ошибка.
        /// </summary>
        public static string UnknownError {
            get {
                return ResourceManager.GetString("UnknownError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Update_16 {
            get {
                object obj = ResourceManager.GetObject("Update_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap UpdateAnimation_16 {
            get {
                object obj = ResourceManager.GetObject("UpdateAnimation_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Прошивка настраиваемого реле не совпадает с версией среды программирования. 
        ///Обновление прошивки позволит проверить корректность пользовательской программы и загрузить её в устройство.
        ///Обновить прошивку?.
        /// </summary>
        public static string UpdateFirmwarePromptMessage {
            get {
                return ResourceManager.GetString("UpdateFirmwarePromptMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновить макро-элемент.
        /// </summary>
        public static string UpdateMacroElement {
            get {
                return ResourceManager.GetString("UpdateMacroElement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновить имя.
        /// </summary>
        public static string UpdateName {
            get {
                return ResourceManager.GetString("UpdateName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Updater_16 {
            get {
                object obj = ResourceManager.GetObject("Updater_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Использование не существует.
        /// </summary>
        public static string UsageNotExist {
            get {
                return ResourceManager.GetString("UsageNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Использование ST-функций.
        /// </summary>
        public static string Usages_StFunctions {
            get {
                return ResourceManager.GetString("Usages_StFunctions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Использовать диск.
        /// </summary>
        public static string UseDisk {
            get {
                return ResourceManager.GetString("UseDisk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Програмная загрузка была отменена пользователем.
        /// </summary>
        public static string UserProgramLoadingWasCanceled {
            get {
                return ResourceManager.GetString("UserProgramLoadingWasCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Програмнная загрузка не осуществлялась, нет внешних ресурсов..
        /// </summary>
        public static string UserProgramNotLoaded {
            get {
                return ResourceManager.GetString("UserProgramNotLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Програмная компиляция не была выполнена.
        /// </summary>
        public static string UserProgramWasNotCompiled {
            get {
                return ResourceManager.GetString("UserProgramWasNotCompiled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка файла не была успешно завершена.
        /// </summary>
        public static string UserProgramWritingWithError {
            get {
                return ResourceManager.GetString("UserProgramWritingWithError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пакет утилиты не был распакован.
        /// </summary>
        public static string UtilPacketNotExtracted {
            get {
                return ResourceManager.GetString("UtilPacketNotExtracted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пакет устройства не был найден..
        /// </summary>
        public static string UtilPacketNotFound {
            get {
                return ResourceManager.GetString("UtilPacketNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение.
        /// </summary>
        public static string ValueAsBooleanString {
            get {
                return ResourceManager.GetString("ValueAsBooleanString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение.
        /// </summary>
        public static string ValueAsSingleString {
            get {
                return ResourceManager.GetString("ValueAsSingleString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение не может быть пустым.
        /// </summary>
        public static string ValueCanNotEmpty {
            get {
                return ResourceManager.GetString("ValueCanNotEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение содержит недопустимый символ.
        /// </summary>
        public static string ValueContainsInvalidCharacters {
            get {
                return ResourceManager.GetString("ValueContainsInvalidCharacters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Диапазон значений.
        /// </summary>
        public static string ValueRangeString {
            get {
                return ResourceManager.GetString("ValueRangeString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение должно в диапазоне.
        /// </summary>
        public static string ValueShouldBeInRange {
            get {
                return ResourceManager.GetString("ValueShouldBeInRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение.
        /// </summary>
        public static string ValueString {
            get {
                return ResourceManager.GetString("ValueString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создать переменную.
        /// </summary>
        public static string VariableCreation {
            get {
                return ResourceManager.GetString("VariableCreation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переменная.
        /// </summary>
        public static string VariableDefaultName {
            get {
                return ResourceManager.GetString("VariableDefaultName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В переменном не определен дескриптор.
        /// </summary>
        public static string VariableDescriptorNotDefined {
            get {
                return ResourceManager.GetString("VariableDescriptorNotDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Идентификатор переменного не существует в наборе.
        /// </summary>
        public static string VariableIdDoesNotExistInCollection {
            get {
                return ResourceManager.GetString("VariableIdDoesNotExistInCollection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переменные.
        /// </summary>
        public static string VariableManagerString {
            get {
                return ResourceManager.GetString("VariableManagerString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя и тип переменного не найдены.
        /// </summary>
        public static string VariableNameAndVariableTypeNotFound {
            get {
                return ResourceManager.GetString("VariableNameAndVariableTypeNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переменная{0}.
        /// </summary>
        public static string VariableNameTemplate {
            get {
                return ResourceManager.GetString("VariableNameTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переменная не добавлена.
        /// </summary>
        public static string VariableNotAdded {
            get {
                return ResourceManager.GetString("VariableNotAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переменная не найдена.
        /// </summary>
        public static string VariableNotFound {
            get {
                return ResourceManager.GetString("VariableNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вставить переменные.
        /// </summary>
        public static string VariablePaste {
            get {
                return ResourceManager.GetString("VariablePaste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ссылка на переменную не найдена.
        /// </summary>
        public static string VariableReferenceNotFound {
            get {
                return ResourceManager.GetString("VariableReferenceNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ссылаюшиеся переменные.
        /// </summary>
        public static string VariableReferencesListTitle {
            get {
                return ResourceManager.GetString("VariableReferencesListTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Остальные ссылки на выбранные переменные
        ///недоступны для удаления:.
        /// </summary>
        public static string VariableRefsListText {
            get {
                return ResourceManager.GetString("VariableRefsListText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ссылаюшиеся переменные:.
        /// </summary>
        public static string VariableRefsRemovingText {
            get {
                return ResourceManager.GetString("VariableRefsRemovingText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переменные.
        /// </summary>
        public static string Variables {
            get {
                return ResourceManager.GetString("Variables", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переменные не могут быть добавлены в таблицу переменных..
        /// </summary>
        public static string VariablesCanNotAddToTable {
            get {
                return ResourceManager.GetString("VariablesCanNotAddToTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переменные не найдены.
        /// </summary>
        public static string VariableSearchNotFound {
            get {
                return ResourceManager.GetString("VariableSearchNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружены переменные с одинаковыми именами.
        /// </summary>
        public static string VariablesHaveSameNames {
            get {
                return ResourceManager.GetString("VariablesHaveSameNames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesNetworkReading_16 {
            get {
                object obj = ResourceManager.GetObject("VariablesNetworkReading_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesNetworkReading_24 {
            get {
                object obj = ResourceManager.GetObject("VariablesNetworkReading_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesNetworkWriting_16 {
            get {
                object obj = ResourceManager.GetObject("VariablesNetworkWriting_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesNetworkWriting_24 {
            get {
                object obj = ResourceManager.GetObject("VariablesNetworkWriting_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переменные.
        /// </summary>
        public static string VariablesPanel {
            get {
                return ResourceManager.GetString("VariablesPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesReading_16 {
            get {
                object obj = ResourceManager.GetObject("VariablesReading_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesReading_24 {
            get {
                object obj = ResourceManager.GetObject("VariablesReading_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesTable_16 {
            get {
                object obj = ResourceManager.GetObject("VariablesTable_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesTable_24 {
            get {
                object obj = ResourceManager.GetObject("VariablesTable_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesWriting_16 {
            get {
                object obj = ResourceManager.GetObject("VariablesWriting_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap VariablesWriting_24 {
            get {
                object obj = ResourceManager.GetObject("VariablesWriting_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Энергонезависимая.
        /// </summary>
        public static string VariableTable_Archivable {
            get {
                return ResourceManager.GetString("VariableTable_Archivable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Двоичное число.
        /// </summary>
        public static string VariableTable_BinaryMappingType {
            get {
                return ResourceManager.GetString("VariableTable_BinaryMappingType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Десятичное число.
        /// </summary>
        public static string VariableTable_DecimalMappingType {
            get {
                return ResourceManager.GetString("VariableTable_DecimalMappingType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение по умолчанию не входит в пределы допустимого диапазона {0} ... {1}.
        /// </summary>
        public static string VariableTable_DefaultValueInInvalidRange {
            get {
                return ResourceManager.GetString("VariableTable_DefaultValueInInvalidRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение по умолчанию меньше минимально допустимого значения {0}.
        /// </summary>
        public static string VariableTable_DefaultValueLessMinimum {
            get {
                return ResourceManager.GetString("VariableTable_DefaultValueLessMinimum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение по умолчанию больше максимально допустимого значения {0}.
        /// </summary>
        public static string VariableTable_DefaultValueMoreMaximum {
            get {
                return ResourceManager.GetString("VariableTable_DefaultValueMoreMaximum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доступно для изменения по сети.
        /// </summary>
        public static string VariableTable_EditableByNetwork {
            get {
                return ResourceManager.GetString("VariableTable_EditableByNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет.
        /// </summary>
        public static string VariableTable_EditableNoValue {
            get {
                return ResourceManager.GetString("VariableTable_EditableNoValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Да.
        /// </summary>
        public static string VariableTable_EditableYesValue {
            get {
                return ResourceManager.GetString("VariableTable_EditableYesValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Список.
        /// </summary>
        public static string VariableTable_EnumMappingType {
            get {
                return ResourceManager.GetString("VariableTable_EnumMappingType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длина значения каждого элемента списка не должна превышать 16 символов.
        /// </summary>
        public static string VariableTable_EnumValueLengthRange {
            get {
                return ResourceManager.GetString("VariableTable_EnumValueLengthRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значения.
        /// </summary>
        public static string VariableTable_EnumValues {
            get {
                return ResourceManager.GetString("VariableTable_EnumValues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Список значений переменной.
        /// </summary>
        public static string VariableTable_EnumValuesDescription {
            get {
                return ResourceManager.GetString("VariableTable_EnumValuesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шестнадцатеричное число.
        /// </summary>
        public static string VariableTable_HexMappingType {
            get {
                return ResourceManager.GetString("VariableTable_HexMappingType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скрыто.
        /// </summary>
        public static string VariableTable_InvisibleValue {
            get {
                return ResourceManager.GetString("VariableTable_InvisibleValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возможность записи переменной в энергонезависимую память.
        /// </summary>
        public static string VariableTable_MappingParameterArchivableDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterArchivableDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр указывает, доступна ли переменная на изменение извне по сети связи.
        /// </summary>
        public static string VariableTable_MappingParameterEditableDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterEditableDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр указывает, как числовое значение будет отображено в редакторах программы.
        /// </summary>
        public static string VariableTable_MappingParameterMappingTypeDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterMappingTypeDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр указывает максимальное значение, которое может быть установлено для переменной.
        /// </summary>
        public static string VariableTable_MappingParameterMaximumDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterMaximumDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр указывает минимальное значение, которое может быть установлено для переменной.
        /// </summary>
        public static string VariableTable_MappingParameterMinimumDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterMinimumDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр указывает, права доступа для перменной в полном пути.
        /// </summary>
        public static string VariableTable_MappingParameterNameDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterNameDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Полный путь.
        /// </summary>
        public static string VariableTable_MappingParameterPath {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр указывает права доступа для перменной в полном пути.
        /// </summary>
        public static string VariableTable_MappingParameterPathDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterPathDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Параметр указывает, должна ли переменная быть отображена в списке редакторов. Переменная скрыта от операторских панелей.
        /// </summary>
        public static string VariableTable_MappingParameterVisibleDescription {
            get {
                return ResourceManager.GetString("VariableTable_MappingParameterVisibleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип представления.
        /// </summary>
        public static string VariableTable_MappingType {
            get {
                return ResourceManager.GetString("VariableTable_MappingType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Максимальное значение не может быть меньше {0}.
        /// </summary>
        public static string VariableTable_MaximumValue {
            get {
                return ResourceManager.GetString("VariableTable_MaximumValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Минимальное значение не может быть больше {0}.
        /// </summary>
        public static string VariableTable_MinimumValue {
            get {
                return ResourceManager.GetString("VariableTable_MinimumValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длина значения в полном пути не должна превышать 64 символа.
        /// </summary>
        public static string VariableTable_NameLengthRange {
            get {
                return ResourceManager.GetString("VariableTable_NameLengthRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Имя параметра.
        /// </summary>
        public static string VariableTable_ParameterName {
            get {
                return ResourceManager.GetString("VariableTable_ParameterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Путь не может быть пустым.
        /// </summary>
        public static string VariableTable_ParameterPathCanNotBeEmptyString {
            get {
                return ResourceManager.GetString("VariableTable_ParameterPathCanNotBeEmptyString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Путь не может содержать двойные символы &quot;\&quot; в последовательности.
        /// </summary>
        public static string VariableTable_ParameterPathCanNotContainTwoBackslashInRow {
            get {
                return ResourceManager.GetString("VariableTable_ParameterPathCanNotContainTwoBackslashInRow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Путь не может начинаться с символа &quot;\&quot;.
        /// </summary>
        public static string VariableTable_ParameterPathCanNotStartWithBackslash {
            get {
                return ResourceManager.GetString("VariableTable_ParameterPathCanNotStartWithBackslash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длина пути не может превышать 127 символов.
        /// </summary>
        public static string VariableTable_ParameterPathLength {
            get {
                return ResourceManager.GetString("VariableTable_ParameterPathLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Свойства переменной.
        /// </summary>
        public static string VariableTable_VariableProperty {
            get {
                return ResourceManager.GetString("VariableTable_VariableProperty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Видимость.
        /// </summary>
        public static string VariableTable_Visibility {
            get {
                return ResourceManager.GetString("VariableTable_Visibility", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Видимо.
        /// </summary>
        public static string VariableTable_VisibleValue {
            get {
                return ResourceManager.GetString("VariableTable_VisibleValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип переменной не определен.
        /// </summary>
        public static string VariableTypeNotDefined {
            get {
                return ResourceManager.GetString("VariableTypeNotDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип переменной не поддерживает выбранную функцию.
        /// </summary>
        public static string VariableTypeNotSupportModbusFunction {
            get {
                return ResourceManager.GetString("VariableTypeNotSupportModbusFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение перезаписанной переменной
        ///&apos;{0}&apos;
        ///старое значение = &apos;{1}&apos;
        ///новое значение = &apos;{2}&apos;. 
        ///.
        /// </summary>
        public static string VariableValueWillBeRewritten {
            get {
                return ResourceManager.GetString("VariableValueWillBeRewritten", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оперативная память признаков вывода.
        /// </summary>
        public static string VisualizationRamPanelText {
            get {
                return ResourceManager.GetString("VisualizationRamPanelText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вкладка с переменными оперативной памяти :
        ///Флаг I - Меняет ПЛК;
        ///Флаг WI - Записан ПЛК ;
        /// </summary>
        public static string VisualizationRamPanelToolTip {
            get {
                return ResourceManager.GetString("VisualizationRamPanelToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оперативная память признаков вывода.
        /// </summary>
        public static string VisualizationRamToolTipMessage {
            get {
                return ResourceManager.GetString("VisualizationRamToolTipMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В.
        /// </summary>
        public static string VoltUnit {
            get {
                return ResourceManager.GetString("VoltUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Наблюдение.
        /// </summary>
        public static string Watch {
            get {
                return ResourceManager.GetString("Watch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Watch_16 {
            get {
                object obj = ResourceManager.GetObject("Watch_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Watch_24 {
            get {
                object obj = ResourceManager.GetObject("Watch_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Просмотр СП.
        /// </summary>
        public static string WatchPanelTitle {
            get {
                return ResourceManager.GetString("WatchPanelTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполнить перезапись ключа защиты?.
        /// </summary>
        public static string WouldLikeRewriteProtectionKey {
            get {
                return ResourceManager.GetString("WouldLikeRewriteProtectionKey", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хотите установить ключ защиты ?.
        /// </summary>
        public static string WouldLikeSetKeyProtect {
            get {
                return ResourceManager.GetString("WouldLikeSetKeyProtect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Записать дату и время в устройство.
        /// </summary>
        public static string WriteDateAndTimeToDevice {
            get {
                return ResourceManager.GetString("WriteDateAndTimeToDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запись.
        /// </summary>
        public static string WriteFunction {
            get {
                return ResourceManager.GetString("WriteFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пароль верный, но новый пароль не записан.
        /// </summary>
        public static string WritePassword {
            get {
                return ResourceManager.GetString("WritePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Записать.
        /// </summary>
        public static string WriteTimeCorrect {
            get {
                return ResourceManager.GetString("WriteTimeCorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap WriteToFB_16 {
            get {
                object obj = ResourceManager.GetObject("WriteToFB_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap WriteToFB_24 {
            get {
                object obj = ResourceManager.GetObject("WriteToFB_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найден конвертер для записи блока.
        /// </summary>
        public static string WriteToFbConverterNotFound {
            get {
                return ResourceManager.GetString("WriteToFbConverterNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Несколько обращений к внешнему устройству.
        /// </summary>
        public static string WritingExternalReferencesMoreOne {
            get {
                return ResourceManager.GetString("WritingExternalReferencesMoreOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверная версия данных в буфере обмена.
        /// </summary>
        public static string WrongClipboardDataVersion {
            get {
                return ResourceManager.GetString("WrongClipboardDataVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный формат версии ПО устройства.
        /// </summary>
        public static string WrongDeviceFirmwareVersionFormat {
            get {
                return ResourceManager.GetString("WrongDeviceFirmwareVersionFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный эхо-пакет.
        /// </summary>
        public static string WrongNopCommandSequenceNumber {
            get {
                return ResourceManager.GetString("WrongNopCommandSequenceNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный пароль.
        /// </summary>
        public static string WrongPassword {
            get {
                return ResourceManager.GetString("WrongPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный пароль.
        /// </summary>
        public static string WrongPasswordBold {
            get {
                return ResourceManager.GetString("WrongPasswordBold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл образа устройства не найден.
        /// </summary>
        public static string ZippedDeviceImageNotFound {
            get {
                return ResourceManager.GetString("ZippedDeviceImageNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomIn_16 {
            get {
                object obj = ResourceManager.GetObject("ZoomIn_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomIn_24 {
            get {
                object obj = ResourceManager.GetObject("ZoomIn_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomOut_16 {
            get {
                object obj = ResourceManager.GetObject("ZoomOut_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomOut_24 {
            get {
                object obj = ResourceManager.GetObject("ZoomOut_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomReset_16 {
            get {
                object obj = ResourceManager.GetObject("ZoomReset_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomReset_24 {
            get {
                object obj = ResourceManager.GetObject("ZoomReset_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
