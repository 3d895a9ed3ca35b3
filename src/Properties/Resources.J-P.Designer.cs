namespace ProgramRelayFBD.Properties {
    public partial class Resources {
        
        public static string Json_DockZoneDiscriminatorNotFound {
            get {
                return ResourceManager.GetString("Json_DockZoneDiscriminatorNotFound", resourceCulture);
            }
        }
        
        public static string Json_ElementDiscriminatorNotFound {
            get {
                return ResourceManager.GetString("Json_ElementDiscriminatorNotFound", resourceCulture);
            }
        }
        
        public static string Json_PrimitiveDiscriminatorNotFound {
            get {
                return ResourceManager.GetString("Json_PrimitiveDiscriminatorNotFound", resourceCulture);
            }
        }
        
        public static string KeyAutogeneration {
            get {
                return ResourceManager.GetString("KeyAutogeneration", resourceCulture);
            }
        }
        
        public static string KeyFileNotCreated {
            get {
                return ResourceManager.GetString("KeyFileNotCreated", resourceCulture);
            }
        }
        
        public static string KeyFileNotDefined {
            get {
                return ResourceManager.GetString("KeyFileNotDefined", resourceCulture);
            }
        }
        
        public static string KeyFileNotFound {
            get {
                return ResourceManager.GetString("KeyFileNotFound", resourceCulture);
            }
        }
        
        public static string KeyFileNotSaved {
            get {
                return ResourceManager.GetString("KeyFileNotSaved", resourceCulture);
            }
        }
        
        public static string KeyFilePath {
            get {
                return ResourceManager.GetString("KeyFilePath", resourceCulture);
            }
        }
        
        public static string KeyFiles {
            get {
                return ResourceManager.GetString("KeyFiles", resourceCulture);
            }
        }
        
        public static string KeyParameterDescription {
            get {
                return ResourceManager.GetString("KeyParameterDescription", resourceCulture);
            }
        }
        
        public static string KOhmUnit {
            get {
                return ResourceManager.GetString("KOhmUnit", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap LanguageEnglish_16 {
            get {
                object obj = ResourceManager.GetObject("LanguageEnglish_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap LanguageGerman_16 {
            get {
                object obj = ResourceManager.GetObject("LanguageGerman_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap LanguageUkranian_16 {
            get {
                object obj = ResourceManager.GetObject("LanguageUkranian_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string LaterButton {
            get {
                return ResourceManager.GetString("LaterButton", resourceCulture);
            }
        }
        
        public static string LayerStateNotFound {
            get {
                return ResourceManager.GetString("LayerStateNotFound", resourceCulture);
            }
        }
        
        public static string Library {
            get {
                return ResourceManager.GetString("Library", resourceCulture);
            }
        }
        
        public static string LibraryComponentStFunctions {
            get {
                return ResourceManager.GetString("LibraryComponentStFunctions", resourceCulture);
            }
        }
        
        public static string LibraryContextMenu_ShowUsages {
            get {
                return ResourceManager.GetString("LibraryContextMenu_ShowUsages", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap LibraryDetails_16 {
            get {
                object obj = ResourceManager.GetObject("LibraryDetails_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap LibraryDetails_24 {
            get {
                object obj = ResourceManager.GetObject("LibraryDetails_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string LibraryExportFileMissing {
            get {
                return ResourceManager.GetString("LibraryExportFileMissing", resourceCulture);
            }
        }
        
        public static string LibraryExportUnknownException {
            get {
                return ResourceManager.GetString("LibraryExportUnknownException", resourceCulture);
            }
        }
        
        public static string LibraryExportWriteError {
            get {
                return ResourceManager.GetString("LibraryExportWriteError", resourceCulture);
            }
        }
        
        public static string LibraryFileError {
            get {
                return ResourceManager.GetString("LibraryFileError", resourceCulture);
            }
        }
        
        public static string LibraryImportCopyException {
            get {
                return ResourceManager.GetString("LibraryImportCopyException", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap LibraryList_16 {
            get {
                object obj = ResourceManager.GetObject("LibraryList_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap LibraryList_24 {
            get {
                object obj = ResourceManager.GetObject("LibraryList_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string LibraryOldComponentsFound {
            get {
                return ResourceManager.GetString("LibraryOldComponentsFound", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap LibraryTile_16 {
            get {
                object obj = ResourceManager.GetObject("LibraryTile_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap LibraryTile_24 {
            get {
                object obj = ResourceManager.GetObject("LibraryTile_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string LinkFileTemplateNotCreated {
            get {
                return ResourceManager.GetString("LinkFileTemplateNotCreated", resourceCulture);
            }
        }
        
        public static string LinksRestoring {
            get {
                return ResourceManager.GetString("LinksRestoring", resourceCulture);
            }
        }
        
        public static string List {
            get {
                return ResourceManager.GetString("List", resourceCulture);
            }
        }
        
        public static string Load {
            get {
                return ResourceManager.GetString("Load", resourceCulture);
            }
        }
        
        public static string LoadFromVariableBlock {
            get {
                return ResourceManager.GetString("LoadFromVariableBlock", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Loading_16 {
            get {
                object obj = ResourceManager.GetObject("Loading_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string LoadingNetDevicesString {
            get {
                return ResourceManager.GetString("LoadingNetDevicesString", resourceCulture);
            }
        }
        
        public static string LoadMissingMacroTemplate {
            get {
                return ResourceManager.GetString("LoadMissingMacroTemplate", resourceCulture);
            }
        }
        
        public static string LoadSelectedComponentsToLibrary {
            get {
                return ResourceManager.GetString("LoadSelectedComponentsToLibrary", resourceCulture);
            }
        }
        
        public static string LoadSelectedComponentsToProject {
            get {
                return ResourceManager.GetString("LoadSelectedComponentsToProject", resourceCulture);
            }
        }
        
        public static string LoadToLibrary {
            get {
                return ResourceManager.GetString("LoadToLibrary", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap LoadToLibrary_16 {
            get {
                object obj = ResourceManager.GetObject("LoadToLibrary_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap LoadToLibrary_32 {
            get {
                object obj = ResourceManager.GetObject("LoadToLibrary_32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string LoadToProject {
            get {
                return ResourceManager.GetString("LoadToProject", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap LoadToProject_16 {
            get {
                object obj = ResourceManager.GetObject("LoadToProject_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string LocalizationDictionary {
            get {
                return ResourceManager.GetString("LocalizationDictionary", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Lock_16 {
            get {
                object obj = ResourceManager.GetObject("Lock_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Lock_24 {
            get {
                object obj = ResourceManager.GetObject("Lock_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string LogicContainerName {
            get {
                return ResourceManager.GetString("LogicContainerName", resourceCulture);
            }
        }
        
        public static string LogicFileNameMissing {
            get {
                return ResourceManager.GetString("LogicFileNameMissing", resourceCulture);
            }
        }
        
        public static string LogicFileTemplateNotCreated {
            get {
                return ResourceManager.GetString("LogicFileTemplateNotCreated", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Macro_16 {
            get {
                object obj = ResourceManager.GetObject("Macro_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string MacroAddInput {
            get {
                return ResourceManager.GetString("MacroAddInput", resourceCulture);
            }
        }
        
        public static string MacroAddOutput {
            get {
                return ResourceManager.GetString("MacroAddOutput", resourceCulture);
            }
        }
        
        public static string MacroConfigError {
            get {
                return ResourceManager.GetString("MacroConfigError", resourceCulture);
            }
        }
        
        public static string MacroConfigLoadingError {
            get {
                return ResourceManager.GetString("MacroConfigLoadingError", resourceCulture);
            }
        }
        
        public static string MacroCreation {
            get {
                return ResourceManager.GetString("MacroCreation", resourceCulture);
            }
        }
        
        public static string MacroDocLoading {
            get {
                return ResourceManager.GetString("MacroDocLoading", resourceCulture);
            }
        }
        
        public static string MacroDocNotFound {
            get {
                return ResourceManager.GetString("MacroDocNotFound", resourceCulture);
            }
        }
        
        public static string Macroes {
            get {
                return ResourceManager.GetString("Macroes", resourceCulture);
            }
        }
        
        public static string MacroFileMissing {
            get {
                return ResourceManager.GetString("MacroFileMissing", resourceCulture);
            }
        }
        
        public static string MacroFromSelectionText {
            get {
                return ResourceManager.GetString("MacroFromSelectionText", resourceCulture);
            }
        }
        
        public static string MacroIndexOverflow {
            get {
                return ResourceManager.GetString("MacroIndexOverflow", resourceCulture);
            }
        }
        
        public static string MacroInputAddError {
            get {
                return ResourceManager.GetString("MacroInputAddError", resourceCulture);
            }
        }
        
        public static string MacroInputRemoveError {
            get {
                return ResourceManager.GetString("MacroInputRemoveError", resourceCulture);
            }
        }
        
        public static string MacroLoadedToProject {
            get {
                return ResourceManager.GetString("MacroLoadedToProject", resourceCulture);
            }
        }
        
        public static string MacroLoadFail {
            get {
                return ResourceManager.GetString("MacroLoadFail", resourceCulture);
            }
        }
        
        public static string MacroNotDefined {
            get {
                return ResourceManager.GetString("MacroNotDefined", resourceCulture);
            }
        }
        
        public static string MacroNotExistInProject {
            get {
                return ResourceManager.GetString("MacroNotExistInProject", resourceCulture);
            }
        }
        
        public static string MacroNotSaved {
            get {
                return ResourceManager.GetString("MacroNotSaved", resourceCulture);
            }
        }
        
        public static string MacroOutputAddError {
            get {
                return ResourceManager.GetString("MacroOutputAddError", resourceCulture);
            }
        }
        
        public static string MacroOutputNotFound {
            get {
                return ResourceManager.GetString("MacroOutputNotFound", resourceCulture);
            }
        }
        
        public static string MacroOutputRemoveError {
            get {
                return ResourceManager.GetString("MacroOutputRemoveError", resourceCulture);
            }
        }
        
        public static string MacroPortNotFound {
            get {
                return ResourceManager.GetString("MacroPortNotFound", resourceCulture);
            }
        }
        
        public static string MacroSchemeString {
            get {
                return ResourceManager.GetString("MacroSchemeString", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap MacrosCreate_24 {
            get {
                object obj = ResourceManager.GetObject("MacrosCreate_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string MacroTabNotFound {
            get {
                return ResourceManager.GetString("MacroTabNotFound", resourceCulture);
            }
        }
        
        public static string MacroTemplateNotFound {
            get {
                return ResourceManager.GetString("MacroTemplateNotFound", resourceCulture);
            }
        }
        
        public static string MacroTemplatesCopy {
            get {
                return ResourceManager.GetString("MacroTemplatesCopy", resourceCulture);
            }
        }
        
        public static string MacroTemplatesPaste {
            get {
                return ResourceManager.GetString("MacroTemplatesPaste", resourceCulture);
            }
        }
        
        public static string MainDevice {
            get {
                return ResourceManager.GetString("MainDevice", resourceCulture);
            }
        }
        
        public static string MainSchemeString {
            get {
                return ResourceManager.GetString("MainSchemeString", resourceCulture);
            }
        }
        
        public static string MainView {
            get {
                return ResourceManager.GetString("MainView", resourceCulture);
            }
        }
        
        public static string Master {
            get {
                return ResourceManager.GetString("Master", resourceCulture);
            }
        }
        
        public static string Master_AllowedRequestCountWasExceeded {
            get {
                return ResourceManager.GetString("Master_AllowedRequestCountWasExceeded", resourceCulture);
            }
        }
        
        public static string MasterInputNumberMaskIsOutsideOfAllowedRange {
            get {
                return ResourceManager.GetString("MasterInputNumberMaskIsOutsideOfAllowedRange", resourceCulture);
            }
        }
        
        public static string MasterInputNumberNotDefined {
            get {
                return ResourceManager.GetString("MasterInputNumberNotDefined", resourceCulture);
            }
        }
        
        public static string MasterModbusContainerContainsNestedCatalogsNotEqualsOne {
            get {
                return ResourceManager.GetString("MasterModbusContainerContainsNestedCatalogsNotEqualsOne", resourceCulture);
            }
        }
        
        public static string MasterModbusError {
            get {
                return ResourceManager.GetString("MasterModbusError", resourceCulture);
            }
        }
        
        public static string MasterModbusRootTargetName {
            get {
                return ResourceManager.GetString("MasterModbusRootTargetName", resourceCulture);
            }
        }
        
        public static string MeasResult {
            get {
                return ResourceManager.GetString("MeasResult", resourceCulture);
            }
        }
        
        public static string ModbusFunctionNotSupported {
            get {
                return ResourceManager.GetString("ModbusFunctionNotSupported", resourceCulture);
            }
        }
        
        public static string ModbusRegister {
            get {
                return ResourceManager.GetString("ModbusRegister", resourceCulture);
            }
        }
        
        public static string ModelFactoryNotImplementation {
            get {
                return ResourceManager.GetString("ModelFactoryNotImplementation", resourceCulture);
            }
        }
        
        public static string ModificationDate {
            get {
                return ResourceManager.GetString("ModificationDate", resourceCulture);
            }
        }
        
        public static string ModuleAdding {
            get {
                return ResourceManager.GetString("ModuleAdding", resourceCulture);
            }
        }
        
        public static string ModuleDescriptorWithIdNotFound {
            get {
                return ResourceManager.GetString("ModuleDescriptorWithIdNotFound", resourceCulture);
            }
        }
        
        public static string ModuleNotFound {
            get {
                return ResourceManager.GetString("ModuleNotFound", resourceCulture);
            }
        }
        
        public static string MoveDown {
            get {
                return ResourceManager.GetString("MoveDown", resourceCulture);
            }
        }
        
        public static string MoveUp {
            get {
                return ResourceManager.GetString("MoveUp", resourceCulture);
            }
        }
        
        public static string MustBeDelayLine {
            get {
                return ResourceManager.GetString("MustBeDelayLine", resourceCulture);
            }
        }
        
        public static string MustBeNetInputOrNetOutput {
            get {
                return ResourceManager.GetString("MustBeNetInputOrNetOutput", resourceCulture);
            }
        }
        
        public static string NameVariableIsAlreadyUsed {
            get {
                return ResourceManager.GetString("NameVariableIsAlreadyUsed", resourceCulture);
            }
        }
        
        public static string NeedRestartEnglishString {
            get {
                return ResourceManager.GetString("NeedRestartEnglishString", resourceCulture);
            }
        }
        
        public static string NeedRestartFrenchString {
            get {
                return ResourceManager.GetString("NeedRestartFrenchString", resourceCulture);
            }
        }
        
        public static string NeedRestartGermanyString {
            get {
                return ResourceManager.GetString("NeedRestartGermanyString", resourceCulture);
            }
        }
        
        public static string NeedRestartRussianString {
            get {
                return ResourceManager.GetString("NeedRestartRussianString", resourceCulture);
            }
        }
        
        public static string NeedRestartSpanishString {
            get {
                return ResourceManager.GetString("NeedRestartSpanishString", resourceCulture);
            }
        }
        
        public static string NegativeInstructionNumber {
            get {
                return ResourceManager.GetString("NegativeInstructionNumber", resourceCulture);
            }
        }
        
        public static string NetDeviceFileNotFound {
            get {
                return ResourceManager.GetString("NetDeviceFileNotFound", resourceCulture);
            }
        }
        
        public static string NetDevices {
            get {
                return ResourceManager.GetString("NetDevices", resourceCulture);
            }
        }
        
        public static string NetworkElementNotSupportedInMacro {
            get {
                return ResourceManager.GetString("NetworkElementNotSupportedInMacro", resourceCulture);
            }
        }
        
        public static string NetworkElementVariableModbusRangeError {
            get {
                return ResourceManager.GetString("NetworkElementVariableModbusRangeError", resourceCulture);
            }
        }
        
        public static string NetworkStorageNotFound {
            get {
                return ResourceManager.GetString("NetworkStorageNotFound", resourceCulture);
            }
        }
        
        public static string NetworkVariable {
            get {
                return ResourceManager.GetString("NetworkVariable", resourceCulture);
            }
        }
        
        public static string NetworkVariableCanNotHaveReferenceFromContainer {
            get {
                return ResourceManager.GetString("NetworkVariableCanNotHaveReferenceFromContainer", resourceCulture);
            }
        }
        
        public static string NetworkVariableHaveSameRegisters {
            get {
                return ResourceManager.GetString("NetworkVariableHaveSameRegisters", resourceCulture);
            }
        }
        
        public static string NetworkVariableRegisterIsWrong {
            get {
                return ResourceManager.GetString("NetworkVariableRegisterIsWrong", resourceCulture);
            }
        }
        
        public static string NetworkVariables {
            get {
                return ResourceManager.GetString("NetworkVariables", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap New_16 {
            get {
                object obj = ResourceManager.GetObject("New_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap New_24 {
            get {
                object obj = ResourceManager.GetObject("New_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string NewPasswordDoNotMatch {
            get {
                return ResourceManager.GetString("NewPasswordDoNotMatch", resourceCulture);
            }
        }
        
        public static string NewProject {
            get {
                return ResourceManager.GetString("NewProject", resourceCulture);
            }
        }
        
        public static string NewRelease {
            get {
                return ResourceManager.GetString("NewRelease", resourceCulture);
            }
        }
        
        public static string NextStep {
            get {
                return ResourceManager.GetString("NextStep", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string NodeAlreadyExist {
            get {
                return ResourceManager.GetString("NodeAlreadyExist", resourceCulture);
            }
        }
        
        public static string NodeForDescriptorNotFoundInContainer {
            get {
                return ResourceManager.GetString("NodeForDescriptorNotFoundInContainer", resourceCulture);
            }
        }
        
        public static string NodeNotFound {
            get {
                return ResourceManager.GetString("NodeNotFound", resourceCulture);
            }
        }
        
        public static string NodeValueNotFoundForIndex {
            get {
                return ResourceManager.GetString("NodeValueNotFoundForIndex", resourceCulture);
            }
        }
        
        public static string NodeWithAttributeAlreadyExist {
            get {
                return ResourceManager.GetString("NodeWithAttributeAlreadyExist", resourceCulture);
            }
        }
        
        public static string NoSettings {
            get {
                return ResourceManager.GetString("NoSettings", resourceCulture);
            }
        }
        
        public static string NotAllInputsDefinedInModuleTarget {
            get {
                return ResourceManager.GetString("NotAllInputsDefinedInModuleTarget", resourceCulture);
            }
        }
        
        public static string NotAllOutputsDefinedInModuleTarget {
            get {
                return ResourceManager.GetString("NotAllOutputsDefinedInModuleTarget", resourceCulture);
            }
        }
        
        public static string NotConnectedWithServerCriticalReleases {
            get {
                return ResourceManager.GetString("NotConnectedWithServerCriticalReleases", resourceCulture);
            }
        }
        
        public static string NotConnectedWithServerNewReleases {
            get {
                return ResourceManager.GetString("NotConnectedWithServerNewReleases", resourceCulture);
            }
        }
        
        public static string NotSupportedDynamicInputType {
            get {
                return ResourceManager.GetString("NotSupportedDynamicInputType", resourceCulture);
            }
        }
        
        public static string NoVariableReferencesOnScheme {
            get {
                return ResourceManager.GetString("NoVariableReferencesOnScheme", resourceCulture);
            }
        }
        
        public static string NullPasteObject {
            get {
                return ResourceManager.GetString("NullPasteObject", resourceCulture);
            }
        }
        
        public static string NumberSign {
            get {
                return ResourceManager.GetString("NumberSign", resourceCulture);
            }
        }
        
        public static string ObjectDoesNotCreateInUiThread {
            get {
                return ResourceManager.GetString("ObjectDoesNotCreateInUiThread", resourceCulture);
            }
        }
        
        public static string ObjectMustBeDerived {
            get {
                return ResourceManager.GetString("ObjectMustBeDerived", resourceCulture);
            }
        }
        
        public static string OhmUnit {
            get {
                return ResourceManager.GetString("OhmUnit", resourceCulture);
            }
        }
        
        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap OK_16 {
            get {
                object obj = ResourceManager.GetObject("OK_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap OKBorder_16 {
            get {
                object obj = ResourceManager.GetObject("OKBorder_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap OKGrey_16 {
            get {
                object obj = ResourceManager.GetObject("OKGrey_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string OldComponents {
            get {
                return ResourceManager.GetString("OldComponents", resourceCulture);
            }
        }
        
        public static string OngoingProgress {
            get {
                return ResourceManager.GetString("OngoingProgress", resourceCulture);
            }
        }
        
        public static string OnlineBase {
            get {
                return ResourceManager.GetString("OnlineBase", resourceCulture);
            }
        }
        
        public static string OnlineDebug_CompilationWasUnsuccessful {
            get {
                return ResourceManager.GetString("OnlineDebug_CompilationWasUnsuccessful", resourceCulture);
            }
        }
        
        public static string OnlineDebug_DataSizeTooSmall {
            get {
                return ResourceManager.GetString("OnlineDebug_DataSizeTooSmall", resourceCulture);
            }
        }
        
        public static string OnlineDebug_DeviceDoesNotContainProgram {
            get {
                return ResourceManager.GetString("OnlineDebug_DeviceDoesNotContainProgram", resourceCulture);
            }
        }
        
        public static string OnlineDebug_DeviceNotAnswered {
            get {
                return ResourceManager.GetString("OnlineDebug_DeviceNotAnswered", resourceCulture);
            }
        }
        
        public static string OnlineDebug_DeviceNotAnsweredStepTwo {
            get {
                return ResourceManager.GetString("OnlineDebug_DeviceNotAnsweredStepTwo", resourceCulture);
            }
        }
        
        public static string OnlineDebug_DeviceWasRestarted {
            get {
                return ResourceManager.GetString("OnlineDebug_DeviceWasRestarted", resourceCulture);
            }
        }
        
        public static string OnlineDebug_FrameSizeTooSmall {
            get {
                return ResourceManager.GetString("OnlineDebug_FrameSizeTooSmall", resourceCulture);
            }
        }
        
        public static string OnlineDebug_InvalidCommandNumber {
            get {
                return ResourceManager.GetString("OnlineDebug_InvalidCommandNumber", resourceCulture);
            }
        }
        
        public static string OnlineDebug_ModeWasNotEnabled {
            get {
                return ResourceManager.GetString("OnlineDebug_ModeWasNotEnabled", resourceCulture);
            }
        }
        
        public static string OnlineDebug_ModeWasNotRunned {
            get {
                return ResourceManager.GetString("OnlineDebug_ModeWasNotRunned", resourceCulture);
            }
        }
        
        public static string OnlineDebug_ProgramIsDisabled {
            get {
                return ResourceManager.GetString("OnlineDebug_ProgramIsDisabled", resourceCulture);
            }
        }
        
        public static string OnlineDebug_ShouldUpdateFirmware {
            get {
                return ResourceManager.GetString("OnlineDebug_ShouldUpdateFirmware", resourceCulture);
            }
        }
        
        public static string OnlineDebug_SomethingWentWrong {
            get {
                return ResourceManager.GetString("OnlineDebug_SomethingWentWrong", resourceCulture);
            }
        }
        
        public static string OnlineDebugException {
            get {
                return ResourceManager.GetString("OnlineDebugException", resourceCulture);
            }
        }
        
        public static string OnlineDebugNotEnableByEthernet {
            get {
                return ResourceManager.GetString("OnlineDebugNotEnableByEthernet", resourceCulture);
            }
        }
        
        public static string OnlineDebugPanelName {
            get {
                return ResourceManager.GetString("OnlineDebugPanelName", resourceCulture);
            }
        }
        
        public static string OnlyStoreVariableCanHaveDuplicateCell {
            get {
                return ResourceManager.GetString("OnlyStoreVariableCanHaveDuplicateCell", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Open_16 {
            get {
                object obj = ResourceManager.GetObject("Open_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Open_24 {
            get {
                object obj = ResourceManager.GetObject("Open_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string OperationCanceled {
            get {
                return ResourceManager.GetString("OperationCanceled", resourceCulture);
            }
        }
        
        public static string OperationResults {
            get {
                return ResourceManager.GetString("OperationResults", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Output_16 {
            get {
                object obj = ResourceManager.GetObject("Output_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Output_24 {
            get {
                object obj = ResourceManager.GetObject("Output_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string OutputBitMaskVariableNotCreated {
            get {
                return ResourceManager.GetString("OutputBitMaskVariableNotCreated", resourceCulture);
            }
        }
        
        public static string OutputBitMaskVariableNotFound {
            get {
                return ResourceManager.GetString("OutputBitMaskVariableNotFound", resourceCulture);
            }
        }
        
        public static string OutputName {
            get {
                return ResourceManager.GetString("OutputName", resourceCulture);
            }
        }
        
        public static string OutputNetworkVariable {
            get {
                return ResourceManager.GetString("OutputNetworkVariable", resourceCulture);
            }
        }
        
        public static string Outputs {
            get {
                return ResourceManager.GetString("Outputs", resourceCulture);
            }
        }
        
        public static string OutputVariableCanNotBeBitMask {
            get {
                return ResourceManager.GetString("OutputVariableCanNotBeBitMask", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Overlay_cancel {
            get {
                object obj = ResourceManager.GetObject("Overlay_cancel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PageHasWrongData {
            get {
                return ResourceManager.GetString("PageHasWrongData", resourceCulture);
            }
        }
        
        public static string PageTitle {
            get {
                return ResourceManager.GetString("PageTitle", resourceCulture);
            }
        }
        
        public static string PageTitleNotDefined {
            get {
                return ResourceManager.GetString("PageTitleNotDefined", resourceCulture);
            }
        }
        
        public static string ParameterAsInputOrOutputValidationError {
            get {
                return ResourceManager.GetString("ParameterAsInputOrOutputValidationError", resourceCulture);
            }
        }
        
        public static string ParameterDefaultValueOutOfRangeError {
            get {
                return ResourceManager.GetString("ParameterDefaultValueOutOfRangeError", resourceCulture);
            }
        }
        
        public static string ParameterInFbPropertyName {
            get {
                return ResourceManager.GetString("ParameterInFbPropertyName", resourceCulture);
            }
        }
        
        public static string ParameterTypeNotDefined {
            get {
                return ResourceManager.GetString("ParameterTypeNotDefined", resourceCulture);
            }
        }
        
        public static string ParameterTypeOrSizeValidationError {
            get {
                return ResourceManager.GetString("ParameterTypeOrSizeValidationError", resourceCulture);
            }
        }
        
        public static string ParameterUniqueIdValidationError {
            get {
                return ResourceManager.GetString("ParameterUniqueIdValidationError", resourceCulture);
            }
        }
        
        public static string ParentElementMustBeDerivedFromElement {
            get {
                return ResourceManager.GetString("ParentElementMustBeDerivedFromElement", resourceCulture);
            }
        }
        
        public static string ParentElementNotDefined {
            get {
                return ResourceManager.GetString("ParentElementNotDefined", resourceCulture);
            }
        }
        
        public static string PasswordChangeTitle {
            get {
                return ResourceManager.GetString("PasswordChangeTitle", resourceCulture);
            }
        }
        
        public static string PasswordCheckDoNotMacth {
            get {
                return ResourceManager.GetString("PasswordCheckDoNotMacth", resourceCulture);
            }
        }
        
        public static string PasswordCheckFail {
            get {
                return ResourceManager.GetString("PasswordCheckFail", resourceCulture);
            }
        }
        
        public static string PasswordCreateTitle {
            get {
                return ResourceManager.GetString("PasswordCreateTitle", resourceCulture);
            }
        }
        
        public static string PasswordEnterTitle {
            get {
                return ResourceManager.GetString("PasswordEnterTitle", resourceCulture);
            }
        }
        
        public static string PasswordFree {
            get {
                return ResourceManager.GetString("PasswordFree", resourceCulture);
            }
        }
        
        public static string PasswordProtected {
            get {
                return ResourceManager.GetString("PasswordProtected", resourceCulture);
            }
        }
        
        public static string PasswordProtectionSupported {
            get {
                return ResourceManager.GetString("PasswordProtectionSupported", resourceCulture);
            }
        }
        
        public static string PasswordWriteFail {
            get {
                return ResourceManager.GetString("PasswordWriteFail", resourceCulture);
            }
        }
        
        public static System.Drawing.Bitmap Paste_16 {
            get {
                object obj = ResourceManager.GetObject("Paste_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static System.Drawing.Bitmap Paste_24 {
            get {
                object obj = ResourceManager.GetObject("Paste_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        public static string PasteErrorCannotCreateNewMasterVariables {
            get {
                return ResourceManager.GetString("PasteErrorCannotCreateNewMasterVariables", resourceCulture);
            }
        }
        
        public static string PasteErrorSameSlotSlaveRequired {
            get {
                return ResourceManager.GetString("PasteErrorSameSlotSlaveRequired", resourceCulture);
            }
        }
        
        public static string PasteFloatNotSupported {
            get {
                return ResourceManager.GetString("PasteFloatNotSupported", resourceCulture);
            }
        }
        
        public static string PasteFromClipboard {
            get {
                return ResourceManager.GetString("PasteFromClipboard", resourceCulture);
            }
        }
        
        public static string PasteNetworkVariablesNotSupportedInMacro {
            get {
                return ResourceManager.GetString("PasteNetworkVariablesNotSupportedInMacro", resourceCulture);
            }
        }
        
        public static string PasteRetainNotSupported {
            get {
                return ResourceManager.GetString("PasteRetainNotSupported", resourceCulture);
            }
        }
    }
}
