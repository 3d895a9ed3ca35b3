namespace ProgramRelayFBD.Properties {
    public partial class Resources {
        
        public static string PasteServiceVariablesNotSupported {
            get {
                return ResourceManager.GetString("PasteServiceVariablesNotSupported", resourceCulture);
            }
        }
        
        public static string PasteString {
            get {
                return ResourceManager.GetString("PasteString", resourceCulture);
            }
        }
        
        public static string PastingMacro {
            get {
                return ResourceManager.GetString("PastingMacro", resourceCulture);
            }
        }
        
        public static string PermissibleCurrentValueRange {
            get {
                return ResourceManager.GetString("PermissibleCurrentValueRange", resourceCulture);
            }
        }
        
        public static string PermissibleResistanceValueRange {
            get {
                return ResourceManager.GetString("PermissibleResistanceValueRange", resourceCulture);
            }
        }
        
        public static string PermissibleVoltageValueRange {
            get {
                return ResourceManager.GetString("PermissibleVoltageValueRange", resourceCulture);
            }
        }
        
        public static string PID_cmdLessParameterName {
            get {
                return ResourceManager.GetString("PID_cmdLessParameterName", resourceCulture);
            }
        }
        
        public static string PID_cmdMoreParameterName {
            get {
                return ResourceManager.GetString("PID_cmdMoreParameterName", resourceCulture);
            }
        }
        
        public static string PID_lessParameterName {
            get {
                return ResourceManager.GetString("PID_lessParameterName", resourceCulture);
            }
        }
        
        public static string PID_ModeParameterDescription {
            get {
                return ResourceManager.GetString("PID_ModeParameterDescription", resourceCulture);
            }
        }
        
        public static string PID_moreParameterName {
            get {
                return ResourceManager.GetString("PID_moreParameterName", resourceCulture);
            }
        }
        
        public static string PID_OEtypeParameterDescription {
            get {
                return ResourceManager.GetString("PID_OEtypeParameterDescription", resourceCulture);
            }
        }
        
        public static string PID_OutputTypeParameterName {
            get {
                return ResourceManager.GetString("PID_OutputTypeParameterName", resourceCulture);
            }
        }
        
        public static string PID_PowerCategoryName {
            get {
                return ResourceManager.GetString("PID_PowerCategoryName", resourceCulture);
            }
        }
        
        public static string PID_PowerOutputType {
            get {
                return ResourceManager.GetString("PID_PowerOutputType", resourceCulture);
            }
        }
        
        public static string PID_Pv0ParameterDescription {
            get {
                return ResourceManager.GetString("PID_Pv0ParameterDescription", resourceCulture);
            }
        }
        
        public static string PID_Pv0ParameterName {
            get {
                return ResourceManager.GetString("PID_Pv0ParameterName", resourceCulture);
            }
        }
        
        public static string PID_TimpParameterDescription {
            get {
                return ResourceManager.GetString("PID_TimpParameterDescription", resourceCulture);
            }
        }
        
        public static string PID_TimpParameterName {
            get {
                return ResourceManager.GetString("PID_TimpParameterName", resourceCulture);
            }
        }
        
        public static string PID_TsmParameterDescription {
            get {
                return ResourceManager.GetString("PID_TsmParameterDescription", resourceCulture);
            }
        }
        
        public static string PID_TsmParameterName {
            get {
                return ResourceManager.GetString("PID_TsmParameterName", resourceCulture);
            }
        }
        
        public static string PID_ValveAnalogOutputType {
            get {
                return ResourceManager.GetString("PID_ValveAnalogOutputType", resourceCulture);
            }
        }
        
        public static string PID_ValveCategoryName {
            get {
                return ResourceManager.GetString("PID_ValveCategoryName", resourceCulture);
            }
        }
        
        public static string PID_ValveDiscreteOutputType {
            get {
                return ResourceManager.GetString("PID_ValveDiscreteOutputType", resourceCulture);
            }
        }
        
        public static string PID_XnParameterName {
            get {
                return ResourceManager.GetString("PID_XnParameterName", resourceCulture);
            }
        }
        
        public static string PID_YluftParameterDescription {
            get {
                return ResourceManager.GetString("PID_YluftParameterDescription", resourceCulture);
            }
        }
        
        public static string PID_YluftParameterName {
            get {
                return ResourceManager.GetString("PID_YluftParameterName", resourceCulture);
            }
        }
        
        public static string PluginAccessError {
            get {
                return ResourceManager.GetString("PluginAccessError", resourceCulture);
            }
        }
        
        public static string PluginManager {
            get {
                return ResourceManager.GetString("PluginManager", resourceCulture);
            }
        }
        
        public static string Plugins {
            get {
                return ResourceManager.GetString("Plugins", resourceCulture);
            }
        }
        
        public static string PorogSpParameterDescription {
            get {
                return ResourceManager.GetString("PorogSpParameterDescription", resourceCulture);
            }
        }
        
        public static string PorogSpParameterName {
            get {
                return ResourceManager.GetString("PorogSpParameterName", resourceCulture);
            }
        }
        
        public static string PortNameNotDefined {
            get {
                return ResourceManager.GetString("PortNameNotDefined", resourceCulture);
            }
        }
        
        public static string PortNotFound {
            get {
                return ResourceManager.GetString("PortNotFound", resourceCulture);
            }
        }
        
        public static string PrimitiveCollectionNotDefined {
            get {
                return ResourceManager.GetString("PrimitiveCollectionNotDefined", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Print_16 {
            get {
                object obj = ResourceManager.GetObject("Print_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Print_24 {
            get {
                object obj = ResourceManager.GetObject("Print_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PrmCalibrationAddedToDeviceWarning {
            get {
                return ResourceManager.GetString("PrmCalibrationAddedToDeviceWarning", resourceCulture);
            }
        }
        
        public static string PrmConnectionError {
            get {
                return ResourceManager.GetString("PrmConnectionError", resourceCulture);
            }
        }
        
        public static string ProcessingClipboardData {
            get {
                return ResourceManager.GetString("ProcessingClipboardData", resourceCulture);
            }
        }
        
        public static string ProcessingSelectedObjects {
            get {
                return ResourceManager.GetString("ProcessingSelectedObjects", resourceCulture);
            }
        }
        
        public static string ProgramsAreNotCompatible {
            get {
                return ResourceManager.GetString("ProgramsAreNotCompatible", resourceCulture);
            }
        }
        
        public static string ProgramWriteFailPasswordDoNotMatch {
            get {
                return ResourceManager.GetString("ProgramWriteFailPasswordDoNotMatch", resourceCulture);
            }
        }
        
        public static string Project {
            get {
                return ResourceManager.GetString("Project", resourceCulture);
            }
        }
        
        public static string ProjectCopyWillSaveToBackup {
            get {
                return ResourceManager.GetString("ProjectCopyWillSaveToBackup", resourceCulture);
            }
        }
        
        public static string ProjectInformation {
            get {
                return ResourceManager.GetString("ProjectInformation", resourceCulture);
            }
        }
        
        public static string ProjectNotDefined {
            get {
                return ResourceManager.GetString("ProjectNotDefined", resourceCulture);
            }
        }
        
        public static string PropertiesString {
            get {
                return ResourceManager.GetString("PropertiesString", resourceCulture);
            }
        }
        
        public static string PropertyForRestoreValueNotFound {
            get {
                return ResourceManager.GetString("PropertyForRestoreValueNotFound", resourceCulture);
            }
        }
        
        public static string PropertyGrid_Misc {
            get {
                return ResourceManager.GetString("PropertyGrid_Misc", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap PropertyGridAlphabetical_16 {
            get {
                object obj = ResourceManager.GetObject("PropertyGridAlphabetical_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PropertyGridAlphabetical_24 {
            get {
                object obj = ResourceManager.GetObject("PropertyGridAlphabetical_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PropertyGridCategory_16 {
            get {
                object obj = ResourceManager.GetObject("PropertyGridCategory_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PropertyGridCategory_24 {
            get {
                object obj = ResourceManager.GetObject("PropertyGridCategory_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PropertyGridProperty_16 {
            get {
                object obj = ResourceManager.GetObject("PropertyGridProperty_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap PropertyGridProperty_24 {
            get {
                object obj = ResourceManager.GetObject("PropertyGridProperty_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PropertySectionNotFoundByParameterId {
            get {
                return ResourceManager.GetString("PropertySectionNotFoundByParameterId", resourceCulture);
            }
        }
        
        public static string QuickSettingsParameterHidesByAttribute {
            get {
                return ResourceManager.GetString("QuickSettingsParameterHidesByAttribute", resourceCulture);
            }
        }
        
        public static string RamSectionNotDefined {
            get {
                return ResourceManager.GetString("RamSectionNotDefined", resourceCulture);
            }
        }
        
        public static string ReadDateAndTime {
            get {
                return ResourceManager.GetString("ReadDateAndTime", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ReadFromFB_16 {
            get {
                object obj = ResourceManager.GetObject("ReadFromFB_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ReadFromFB_24 {
            get {
                object obj = ResourceManager.GetObject("ReadFromFB_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ReadFunction {
            get {
                return ResourceManager.GetString("ReadFunction", resourceCulture);
            }
        }
        
        public static string ReadProjectFileText {
            get {
                return ResourceManager.GetString("ReadProjectFileText", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ReassignNumbers_16 {
            get {
                object obj = ResourceManager.GetObject("ReassignNumbers_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap ReassignNumbers_24 {
            get {
                object obj = ResourceManager.GetObject("ReassignNumbers_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ReceivedDataBlockMoreCalculated {
            get {
                return ResourceManager.GetString("ReceivedDataBlockMoreCalculated", resourceCulture);
            }
        }
        
        public static string RecursiveMacroCopyRestricted {
            get {
                return ResourceManager.GetString("RecursiveMacroCopyRestricted", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Redo_16 {
            get {
                object obj = ResourceManager.GetObject("Redo_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Redo_24 {
            get {
                object obj = ResourceManager.GetObject("Redo_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string RedoCommandIsFault {
            get {
                return ResourceManager.GetString("RedoCommandIsFault", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Reference_16 {
            get {
                object obj = ResourceManager.GetObject("Reference_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Reference_24 {
            get {
                object obj = ResourceManager.GetObject("Reference_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ReferencesCountMoreOne {
            get {
                return ResourceManager.GetString("ReferencesCountMoreOne", resourceCulture);
            }
        }
        
        public static string ReformatLibraryComponents {
            get {
                return ResourceManager.GetString("ReformatLibraryComponents", resourceCulture);
            }
        }
        
        public static string ReformatProject_AppTitle {
            get {
                return ResourceManager.GetString("ReformatProject_AppTitle", resourceCulture);
            }
        }
        
        public static string ReformatProject_Progress {
            get {
                return ResourceManager.GetString("ReformatProject_Progress", resourceCulture);
            }
        }
        
        public static string ReformatProject_ProjectHsonConverterNotFound {
            get {
                return ResourceManager.GetString("ReformatProject_ProjectHsonConverterNotFound", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap RefreshUsages_16 {
            get {
                object obj = ResourceManager.GetObject("RefreshUsages_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string RefreshUsagesPanel {
            get {
                return ResourceManager.GetString("RefreshUsagesPanel", resourceCulture);
            }
        }
        
        public static string RefsCollectorTitle {
            get {
                return ResourceManager.GetString("RefsCollectorTitle", resourceCulture);
            }
        }
        
        public static string RemoveElementFromLibrary {
            get {
                return ResourceManager.GetString("RemoveElementFromLibrary", resourceCulture);
            }
        }
        
        public static string RemoveElementString {
            get {
                return ResourceManager.GetString("RemoveElementString", resourceCulture);
            }
        }
        
        public static string RemoveInterface {
            get {
                return ResourceManager.GetString("RemoveInterface", resourceCulture);
            }
        }
        
        public static string RemoveModule {
            get {
                return ResourceManager.GetString("RemoveModule", resourceCulture);
            }
        }
        
        public static string Replace {
            get {
                return ResourceManager.GetString("Replace", resourceCulture);
            }
        }
        
        public static string ReplaceDeviceModule {
            get {
                return ResourceManager.GetString("ReplaceDeviceModule", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap ReplaceImage_32 {
            get {
                object obj = ResourceManager.GetObject("ReplaceImage_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string ReplaceMacro {
            get {
                return ResourceManager.GetString("ReplaceMacro", resourceCulture);
            }
        }
        
        public static string ReplaceMacroElement {
            get {
                return ResourceManager.GetString("ReplaceMacroElement", resourceCulture);
            }
        }
        
        public static string ReplaceMacroError {
            get {
                return ResourceManager.GetString("ReplaceMacroError", resourceCulture);
            }
        }
        
        public static string ResetPanelLayot {
            get {
                return ResourceManager.GetString("ResetPanelLayot", resourceCulture);
            }
        }
        
        public static string RestartAppOnSettingsChangesTemplate {
            get {
                return ResourceManager.GetString("RestartAppOnSettingsChangesTemplate", resourceCulture);
            }
        }
        
        public static string RestartTitleTemplate {
            get {
                return ResourceManager.GetString("RestartTitleTemplate", resourceCulture);
            }
        }
        
        public static string RestoreLinks {
            get {
                return ResourceManager.GetString("RestoreLinks", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap RetainRead_16 {
            get {
                object obj = ResourceManager.GetObject("RetainRead_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap RetainRead_24 {
            get {
                object obj = ResourceManager.GetObject("RetainRead_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string RetryButton {
            get {
                return ResourceManager.GetString("RetryButton", resourceCulture);
            }
        }
        
        public static string RootCatalogsMoreThanOne {
            get {
                return ResourceManager.GetString("RootCatalogsMoreThanOne", resourceCulture);
            }
        }
        
        public static string Rus {
            get {
                return ResourceManager.GetString("Rus", resourceCulture);
            }
        }
        
        public static string RussianString {
            get {
                return ResourceManager.GetString("RussianString", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Save_16 {
            get {
                object obj = ResourceManager.GetObject("Save_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Save_24 {
            get {
                object obj = ResourceManager.GetObject("Save_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string SaveVariablesToCsv {
            get {
                return ResourceManager.GetString("SaveVariablesToCsv", resourceCulture);
            }
        }
        
        public static string SavingMacro {
            get {
                return ResourceManager.GetString("SavingMacro", resourceCulture);
            }
        }
        
        public static string ScrollingToModifiedElementFailed {
            get {
                return ResourceManager.GetString("ScrollingToModifiedElementFailed", resourceCulture);
            }
        }
        
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        public static string SearchingDevices {
            get {
                return ResourceManager.GetString("SearchingDevices", resourceCulture);
            }
        }
        
        public static string SearchUpdates {
            get {
                return ResourceManager.GetString("SearchUpdates", resourceCulture);
            }
        }
        
        public static string SecondPartCalibration {
            get {
                return ResourceManager.GetString("SecondPartCalibration", resourceCulture);
            }
        }
        
        public static string SelectDeviceFirmware_Device {
            get {
                return ResourceManager.GetString("SelectDeviceFirmware_Device", resourceCulture);
            }
        }
        
        public static string SelectModuleFirmware_Device {
            get {
                return ResourceManager.GetString("SelectModuleFirmware_Device", resourceCulture);
            }
        }
        
        public static string SelectVariableToShowReferences {
            get {
                return ResourceManager.GetString("SelectVariableToShowReferences", resourceCulture);
            }
        }
        
        public static string SelfDeviceHasNotBeenCreatedYet {
            get {
                return ResourceManager.GetString("SelfDeviceHasNotBeenCreatedYet", resourceCulture);
            }
        }
        
        public static string SendingDataToClipboard {
            get {
                return ResourceManager.GetString("SendingDataToClipboard", resourceCulture);
            }
        }
        
        public static string SensorResistance0to400 {
            get {
                return ResourceManager.GetString("SensorResistance0to400", resourceCulture);
            }
        }
        
        public static string SerialPort {
            get {
                return ResourceManager.GetString("SerialPort", resourceCulture);
            }
        }
        
        public static string SerialPortIsBusy {
            get {
                return ResourceManager.GetString("SerialPortIsBusy", resourceCulture);
            }
        }
        
        public static string SerialPortNotFound {
            get {
                return ResourceManager.GetString("SerialPortNotFound", resourceCulture);
            }
        }
        
        public static string ServiceVariable {
            get {
                return ResourceManager.GetString("ServiceVariable", resourceCulture);
            }
        }
        
        public static string SetJumper {
            get {
                return ResourceManager.GetString("SetJumper", resourceCulture);
            }
        }
        
        public static string SetupAborted {
            get {
                return ResourceManager.GetString("SetupAborted", resourceCulture);
            }
        }
        
        public static string ShouldAddNetworkVariablesManually {
            get {
                return ResourceManager.GetString("ShouldAddNetworkVariablesManually", resourceCulture);
            }
        }
        
        public static string ShouldCreateConnectedBlock {
            get {
                return ResourceManager.GetString("ShouldCreateConnectedBlock", resourceCulture);
            }
        }
        
        public static string ShouldDisableSimulatorBeforeCloseTab {
            get {
                return ResourceManager.GetString("ShouldDisableSimulatorBeforeCloseTab", resourceCulture);
            }
        }
        
        public static string ShouldDoBeforeResetPanelsLayot {
            get {
                return ResourceManager.GetString("ShouldDoBeforeResetPanelsLayot", resourceCulture);
            }
        }
        
        public static string ShouldFixCriticalErrors {
            get {
                return ResourceManager.GetString("ShouldFixCriticalErrors", resourceCulture);
            }
        }
        
        public static string ShouldFixPageWithWrongData {
            get {
                return ResourceManager.GetString("ShouldFixPageWithWrongData", resourceCulture);
            }
        }
        
        public static string ShouldReplaceModifiedMacro {
            get {
                return ResourceManager.GetString("ShouldReplaceModifiedMacro", resourceCulture);
            }
        }
        
        public static string ShouldRunCompile {
            get {
                return ResourceManager.GetString("ShouldRunCompile", resourceCulture);
            }
        }
        
        public static string ShouldSaveDocuments {
            get {
                return ResourceManager.GetString("ShouldSaveDocuments", resourceCulture);
            }
        }
        
        public static string ShouldSelectKeyFile {
            get {
                return ResourceManager.GetString("ShouldSelectKeyFile", resourceCulture);
            }
        }
        
        public static string ShouldSetDelayLine {
            get {
                return ResourceManager.GetString("ShouldSetDelayLine", resourceCulture);
            }
        }
        
        public static string ShouldSetDelayLineToMacro {
            get {
                return ResourceManager.GetString("ShouldSetDelayLineToMacro", resourceCulture);
            }
        }
        
        public static string ShowAllComponents {
            get {
                return ResourceManager.GetString("ShowAllComponents", resourceCulture);
            }
        }
        
        public static string ShowOperationStatus {
            get {
                return ResourceManager.GetString("ShowOperationStatus", resourceCulture);
            }
        }
        
        public static string ShowPortSettings {
            get {
                return ResourceManager.GetString("ShowPortSettings", resourceCulture);
            }
        }
        
        public static string ShowReferences {
            get {
                return ResourceManager.GetString("ShowReferences", resourceCulture);
            }
        }
        
        public static string ShowVariableRefs {
            get {
                return ResourceManager.GetString("ShowVariableRefs", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Simulation_16 {
            get {
                object obj = ResourceManager.GetObject("Simulation_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Simulation_24 {
            get {
                object obj = ResourceManager.GetObject("Simulation_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap SimulatorPause_16 {
            get {
                object obj = ResourceManager.GetObject("SimulatorPause_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap SimulatorPause_24 {
            get {
                object obj = ResourceManager.GetObject("SimulatorPause_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap SimulatorPlay_16 {
            get {
                object obj = ResourceManager.GetObject("SimulatorPlay_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap SimulatorPlay_24 {
            get {
                object obj = ResourceManager.GetObject("SimulatorPlay_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string SimulatorTitle {
            get {
                return ResourceManager.GetString("SimulatorTitle", resourceCulture);
            }
        }
        
        public static string SkinWasNotLoaded {
            get {
                return ResourceManager.GetString("SkinWasNotLoaded", resourceCulture);
            }
        }
        
        public static string Slave {
            get {
                return ResourceManager.GetString("Slave", resourceCulture);
            }
        }
        
        public static string Slot {
            get {
                return ResourceManager.GetString("Slot", resourceCulture);
            }
        }
        
        public static string SlotCountOverflow {
            get {
                return ResourceManager.GetString("SlotCountOverflow", resourceCulture);
            }
        }
        
        public static string SlotNumber {
            get {
                return ResourceManager.GetString("SlotNumber", resourceCulture);
            }
        }
        
        public static string SlotWithNumber {
            get {
                return ResourceManager.GetString("SlotWithNumber", resourceCulture);
            }
        }
        
        public static string SoftUpdate {
            get {
                return ResourceManager.GetString("SoftUpdate", resourceCulture);
            }
        }
        
        public static string SomeWriteToFbWriteToOneVariable {
            get {
                return ResourceManager.GetString("SomeWriteToFbWriteToOneVariable", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap SortDescending_16 {
            get {
                object obj = ResourceManager.GetObject("SortDescending_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap SortDescending_24 {
            get {
                object obj = ResourceManager.GetObject("SortDescending_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string Spa {
            get {
                return ResourceManager.GetString("Spa", resourceCulture);
            }
        }
        
        public static string SpanishString {
            get {
                return ResourceManager.GetString("SpanishString", resourceCulture);
            }
        }
        
        public static string ST_FunctionEditor {
            get {
                return ResourceManager.GetString("ST_FunctionEditor", resourceCulture);
            }
        }
        
        public static string ST_FunctionLogName {
            get {
                return ResourceManager.GetString("ST_FunctionLogName", resourceCulture);
            }
        }
        
        public static string ST_FunctionWasModifed {
            get {
                return ResourceManager.GetString("ST_FunctionWasModifed", resourceCulture);
            }
        }
        
        public static string ST_FunctionWithError {
            get {
                return ResourceManager.GetString("ST_FunctionWithError", resourceCulture);
            }
        }
        
        public static string ST_RemoveCompilerErrorsBeforeWriting {
            get {
                return ResourceManager.GetString("ST_RemoveCompilerErrorsBeforeWriting", resourceCulture);
            }
        }
        
        public static string StateOnPeriod {
            get {
                return ResourceManager.GetString("StateOnPeriod", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap StatusAttention_16 {
            get {
                object obj = ResourceManager.GetObject("StatusAttention_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap StatusOFF_16 {
            get {
                object obj = ResourceManager.GetObject("StatusOFF_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap StatusOK_16 {
            get {
                object obj = ResourceManager.GetObject("StatusOK_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap StatusON_16 {
            get {
                object obj = ResourceManager.GetObject("StatusON_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string StatusPanelTypeNotSupported {
            get {
                return ResourceManager.GetString("StatusPanelTypeNotSupported", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Step_16 {
            get {
                object obj = ResourceManager.GetObject("Step_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Step_24 {
            get {
                object obj = ResourceManager.GetObject("Step_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string StFunctionElementNotExist {
            get {
                return ResourceManager.GetString("StFunctionElementNotExist", resourceCulture);
            }
        }
        
        public static string StFunctionHasReferences {
            get {
                return ResourceManager.GetString("StFunctionHasReferences", resourceCulture);
            }
        }
        
        public static string StFunctionUsages {
            get {
                return ResourceManager.GetString("StFunctionUsages", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Stop_16 {
            get {
                object obj = ResourceManager.GetObject("Stop_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Stop_24 {
            get {
                object obj = ResourceManager.GetObject("Stop_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string StoreModelNotSupported {
            get {
                return ResourceManager.GetString("StoreModelNotSupported", resourceCulture);
            }
        }
        
        public static string StoreProjectCommandWithWrongArguments {
            get {
                return ResourceManager.GetString("StoreProjectCommandWithWrongArguments", resourceCulture);
            }
        }
        
        public static string StoreToVariableBlock {
            get {
                return ResourceManager.GetString("StoreToVariableBlock", resourceCulture);
            }
        }
        
        public static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }
        
        public static string String10 {
            get {
                return ResourceManager.GetString("String10", resourceCulture);
            }
        }
        
        public static string String100 {
            get {
                return ResourceManager.GetString("String100", resourceCulture);
            }
        }
        
        public static string String101 {
            get {
                return ResourceManager.GetString("String101", resourceCulture);
            }
        }
        
        public static string String102 {
            get {
                return ResourceManager.GetString("String102", resourceCulture);
            }
        }
        
        public static string String103 {
            get {
                return ResourceManager.GetString("String103", resourceCulture);
            }
        }
        
        public static string String104 {
            get {
                return ResourceManager.GetString("String104", resourceCulture);
            }
        }
        
        public static string String105 {
            get {
                return ResourceManager.GetString("String105", resourceCulture);
            }
        }
        
        public static string String106 {
            get {
                return ResourceManager.GetString("String106", resourceCulture);
            }
        }
        
        public static string String107 {
            get {
                return ResourceManager.GetString("String107", resourceCulture);
            }
        }
        
        public static string String108 {
            get {
                return ResourceManager.GetString("String108", resourceCulture);
            }
        }
        
        public static string String109 {
            get {
                return ResourceManager.GetString("String109", resourceCulture);
            }
        }
        
        public static string String11 {
            get {
                return ResourceManager.GetString("String11", resourceCulture);
            }
        }
        
        public static string String110 {
            get {
                return ResourceManager.GetString("String110", resourceCulture);
            }
        }
        
        public static string String111 {
            get {
                return ResourceManager.GetString("String111", resourceCulture);
            }
        }
        
        public static string String112 {
            get {
                return ResourceManager.GetString("String112", resourceCulture);
            }
        }
        
        public static string String113 {
            get {
                return ResourceManager.GetString("String113", resourceCulture);
            }
        }
        
        public static string String114 {
            get {
                return ResourceManager.GetString("String114", resourceCulture);
            }
        }
        
        public static string String115 {
            get {
                return ResourceManager.GetString("String115", resourceCulture);
            }
        }
        
        public static string String116 {
            get {
                return ResourceManager.GetString("String116", resourceCulture);
            }
        }
        
        public static string String117 {
            get {
                return ResourceManager.GetString("String117", resourceCulture);
            }
        }
        
        public static string String118 {
            get {
                return ResourceManager.GetString("String118", resourceCulture);
            }
        }
        
        public static string String119 {
            get {
                return ResourceManager.GetString("String119", resourceCulture);
            }
        }
        
        public static string String12 {
            get {
                return ResourceManager.GetString("String12", resourceCulture);
            }
        }
        
        public static string String120 {
            get {
                return ResourceManager.GetString("String120", resourceCulture);
            }
        }
        
        public static string String121 {
            get {
                return ResourceManager.GetString("String121", resourceCulture);
            }
        }
        
        public static string String122 {
            get {
                return ResourceManager.GetString("String122", resourceCulture);
            }
        }
        
        public static string String123 {
            get {
                return ResourceManager.GetString("String123", resourceCulture);
            }
        }
        
        public static string String124 {
            get {
                return ResourceManager.GetString("String124", resourceCulture);
            }
        }
        
        public static string String125 {
            get {
                return ResourceManager.GetString("String125", resourceCulture);
            }
        }
        
        public static string String126 {
            get {
                return ResourceManager.GetString("String126", resourceCulture);
            }
        }
        
        public static string String127 {
            get {
                return ResourceManager.GetString("String127", resourceCulture);
            }
        }
        
        public static string String128 {
            get {
                return ResourceManager.GetString("String128", resourceCulture);
            }
        }
        
        public static string String129 {
            get {
                return ResourceManager.GetString("String129", resourceCulture);
            }
        }
        
        public static string String13 {
            get {
                return ResourceManager.GetString("String13", resourceCulture);
            }
        }
        
        public static string String130 {
            get {
                return ResourceManager.GetString("String130", resourceCulture);
            }
        }
        
        public static string String131 {
            get {
                return ResourceManager.GetString("String131", resourceCulture);
            }
        }
        
        public static string String132 {
            get {
                return ResourceManager.GetString("String132", resourceCulture);
            }
        }
        
        public static string String133 {
            get {
                return ResourceManager.GetString("String133", resourceCulture);
            }
        }
        
        public static string String134 {
            get {
                return ResourceManager.GetString("String134", resourceCulture);
            }
        }
        
        public static string String135 {
            get {
                return ResourceManager.GetString("String135", resourceCulture);
            }
        }
        
        public static string String136 {
            get {
                return ResourceManager.GetString("String136", resourceCulture);
            }
        }
        
        public static string String137 {
            get {
                return ResourceManager.GetString("String137", resourceCulture);
            }
        }
    }
}
