namespace ProgramRelayFBD.Properties
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Globalization;
	using System.Resources;

	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	public partial class Resources
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal Resources()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new ResourceManager("ProgramRelayFBD.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		public static Bitmap About_16
		{
			get { return (Bitmap)ResourceManager.GetObject("About_16", resourceCulture); }
		}

		public static Bitmap About_24
		{
			get { return (Bitmap)ResourceManager.GetObject("About_24", resourceCulture); }
		}

		public static string Access
		{
			get { return ResourceManager.GetString("Access", resourceCulture); }
		}

		public static string ActiveViewNotDefined
		{
			get { return ResourceManager.GetString("ActiveViewNotDefined", resourceCulture); }
		}

		public static string AddDevice
		{
			get { return ResourceManager.GetString("AddDevice", resourceCulture); }
		}

		public static string AddExtensionModule
		{
			get { return ResourceManager.GetString("AddExtensionModule", resourceCulture); }
		}

		public static Bitmap AddInput_16
		{
			get { return (Bitmap)ResourceManager.GetObject("AddInput_16", resourceCulture); }
		}

		public static Bitmap AddInput_24
		{
			get { return (Bitmap)ResourceManager.GetObject("AddInput_24", resourceCulture); }
		}

		public static string AddInterface
		{
			get { return ResourceManager.GetString("AddInterface", resourceCulture); }
		}

		public static string AdditionalCalibrationResistance
		{
			get { return ResourceManager.GetString("AdditionalCalibrationResistance", resourceCulture); }
		}

		public static string AddonsAreNotLoaded
		{
			get { return ResourceManager.GetString("AddonsAreNotLoaded", resourceCulture); }
		}

		public static Bitmap AddOutput_16
		{
			get { return (Bitmap)ResourceManager.GetObject("AddOutput_16", resourceCulture); }
		}

		public static Bitmap AddOutput_24
		{
			get { return (Bitmap)ResourceManager.GetObject("AddOutput_24", resourceCulture); }
		}

		public static string AddressAndFuncBusyChangeRegisterOrFunc
		{
			get { return ResourceManager.GetString("AddressAndFuncBusyChangeRegisterOrFunc", resourceCulture); }
		}

		public static string AddressBitAndFuncBusyChangeRegisterOrFunc
		{
			get { return ResourceManager.GetString("AddressBitAndFuncBusyChangeRegisterOrFunc", resourceCulture); }
		}

		public static string AddressIntersectChangeRegCountRegOrModbusFunc
		{
			get { return ResourceManager.GetString("AddressIntersectChangeRegCountRegOrModbusFunc", resourceCulture); }
		}

		public static string AddToWatchListString
		{
			get { return ResourceManager.GetString("AddToWatchListString", resourceCulture); }
		}

		public static string AdvancedSettings
		{
			get { return ResourceManager.GetString("AdvancedSettings", resourceCulture); }
		}

		public static string AlgorithmGroup
		{
			get { return ResourceManager.GetString("AlgorithmGroup", resourceCulture); }
		}

		public static string AlgorithmInformation
		{
			get { return ResourceManager.GetString("AlgorithmInformation", resourceCulture); }
		}

		public static string AlgorithmNumber
		{
			get { return ResourceManager.GetString("AlgorithmNumber", resourceCulture); }
		}

		public static string AlgorithmNumberIsWrong
		{
			get { return ResourceManager.GetString("AlgorithmNumberIsWrong", resourceCulture); }
		}

		public static string AlgorithmVersion
		{
			get { return ResourceManager.GetString("AlgorithmVersion", resourceCulture); }
		}

		public static string All
		{
			get { return ResourceManager.GetString("All", resourceCulture); }
		}

		public static string AllModbusRegistersAreBusy
		{
			get { return ResourceManager.GetString("AllModbusRegistersAreBusy", resourceCulture); }
		}

		public static string AmpereMilliUnit
		{
			get { return ResourceManager.GetString("AmpereMilliUnit", resourceCulture); }
		}

		public static string AnalogOutputTypeNotRead
		{
			get { return ResourceManager.GetString("AnalogOutputTypeNotRead", resourceCulture); }
		}

		public static string AnyDeviceNotFound
		{
			get { return ResourceManager.GetString("AnyDeviceNotFound", resourceCulture); }
		}

		public static string AppDescription
		{
			get { return ResourceManager.GetString("AppDescription", resourceCulture); }
		}

		public static string AppTitle
		{
			get { return ResourceManager.GetString("AppTitle", resourceCulture); }
		}

		public static Bitmap ArrowDown
		{
			get { return (Bitmap)ResourceManager.GetObject("ArrowDown", resourceCulture); }
		}

		public static Bitmap ArrowUp
		{
			get { return (Bitmap)ResourceManager.GetObject("ArrowUp", resourceCulture); }
		}

		public static Bitmap Attach_16
		{
			get { return (Bitmap)ResourceManager.GetObject("Attach_16", resourceCulture); }
		}

		public static Bitmap Attach_24
		{
			get { return (Bitmap)ResourceManager.GetObject("Attach_24", resourceCulture); }
		}

		public static string Attention
		{
			get { return ResourceManager.GetString("Attention", resourceCulture); }
		}

		public static string BaudRateNotDefined
		{
			get { return ResourceManager.GetString("BaudRateNotDefined", resourceCulture); }
		}

		public static string BindToRetainVariableNotSupported
		{
			get { return ResourceManager.GetString("BindToRetainVariableNotSupported", resourceCulture); }
		}

		public static string BindToVariableWithReferenceFromContainerNotSupported
		{
			get { return ResourceManager.GetString("BindToVariableWithReferenceFromContainerNotSupported", resourceCulture); }
		}

		public static Bitmap BooleanVariable_16
		{
			get { return (Bitmap)ResourceManager.GetObject("BooleanVariable_16", resourceCulture); }
		}

		public static string BreakConnectorFound
		{
			get { return ResourceManager.GetString("BreakConnectorFound", resourceCulture); }
		}

		public static Bitmap calib_i
		{
			get { return (Bitmap)ResourceManager.GetObject("calib_i", resourceCulture); }
		}

		public static Bitmap calib_r
		{
			get { return (Bitmap)ResourceManager.GetObject("calib_r", resourceCulture); }
		}

		public static Bitmap calib_u
		{
			get { return (Bitmap)ResourceManager.GetObject("calib_u", resourceCulture); }
		}

		public static string Calibration_AllChannels
		{
			get { return ResourceManager.GetString("Calibration_AllChannels", resourceCulture); }
		}

		public static string Calibration_CannotReadMultipleParametersRetry
		{
			get { return ResourceManager.GetString("Calibration_CannotReadMultipleParametersRetry", resourceCulture); }
		}

		public static string Calibration_CannotWriteMultipleParametersRetry
		{
			get { return ResourceManager.GetString("Calibration_CannotWriteMultipleParametersRetry", resourceCulture); }
		}

		public static string Calibration_CdmHigherRange
		{
			get { return ResourceManager.GetString("Calibration_CdmHigherRange", resourceCulture); }
		}

		public static string Calibration_CdmLowerRange
		{
			get { return ResourceManager.GetString("Calibration_CdmLowerRange", resourceCulture); }
		}

		public static string Calibration_CdmSignal
		{
			get { return ResourceManager.GetString("Calibration_CdmSignal", resourceCulture); }
		}

		public static string Calibration_ChannelName
		{
			get { return ResourceManager.GetString("Calibration_ChannelName", resourceCulture); }
		}

		public static string Calibration_ChannelsToCalibrate
		{
			get { return ResourceManager.GetString("Calibration_ChannelsToCalibrate", resourceCulture); }
		}

		public static string Calibration_ChannelsToCalibrateTooltip
		{
			get { return ResourceManager.GetString("Calibration_ChannelsToCalibrateTooltip", resourceCulture); }
		}

		public static string Calibration_CheckJumpersFinalInfo
		{
			get { return ResourceManager.GetString("Calibration_CheckJumpersFinalInfo", resourceCulture); }
		}

		public static string Calibration_ClickOKToQuit
		{
			get { return ResourceManager.GetString("Calibration_ClickOKToQuit", resourceCulture); }
		}

		public static string Calibration_ClickRepeatToRepeat
		{
			get { return ResourceManager.GetString("Calibration_ClickRepeatToRepeat", resourceCulture); }
		}

		public static string Calibration_CloseCalibration
		{
			get { return ResourceManager.GetString("Calibration_CloseCalibration", resourceCulture); }
		}

		public static string Calibration_CoefficientsCalculationErrorTryAgain
		{
			get { return ResourceManager.GetString("Calibration_CoefficientsCalculationErrorTryAgain", resourceCulture); }
		}

		public static string Calibration_ConnectionErrorRetry
		{
			get { return ResourceManager.GetString("Calibration_ConnectionErrorRetry", resourceCulture); }
		}

		public static string Calibration_ContinueOnValidation
		{
			get { return ResourceManager.GetString("Calibration_ContinueOnValidation", resourceCulture); }
		}

		public static string Calibration_FilterWithRangeTooltip
		{
			get { return ResourceManager.GetString("Calibration_FilterWithRangeTooltip", resourceCulture); }
		}

		public static string Calibration_FinalPageMessage
		{
			get { return ResourceManager.GetString("Calibration_FinalPageMessage", resourceCulture); }
		}

		public static string Calibration_FinalPageTitle
		{
			get { return ResourceManager.GetString("Calibration_FinalPageTitle", resourceCulture); }
		}

		public static string Calibration_ForChannelCompleted
		{
			get { return ResourceManager.GetString("Calibration_ForChannelCompleted", resourceCulture); }
		}

		public static string Calibration_InputMeasureStep
		{
			get { return ResourceManager.GetString("Calibration_InputMeasureStep", resourceCulture); }
		}

		public static string Calibration_InputMeasureTitle
		{
			get { return ResourceManager.GetString("Calibration_InputMeasureTitle", resourceCulture); }
		}

		public static string Calibration_MaxPointTooltipWithRange
		{
			get { return ResourceManager.GetString("Calibration_MaxPointTooltipWithRange", resourceCulture); }
		}

		public static string Calibration_MaxPointUnitTemplate
		{
			get { return ResourceManager.GetString("Calibration_MaxPointUnitTemplate", resourceCulture); }
		}

		public static string Calibration_MeasureCdmUserStep
		{
			get { return ResourceManager.GetString("Calibration_MeasureCdmUserStep", resourceCulture); }
		}

		public static string Calibration_MeasureCurrentUserStep
		{
			get { return ResourceManager.GetString("Calibration_MeasureCurrentUserStep", resourceCulture); }
		}

		public static string Calibration_MeasurementCurrentValidationMessage
		{
			get { return ResourceManager.GetString("Calibration_MeasurementCurrentValidationMessage", resourceCulture); }
		}

		public static string Calibration_MeasurementResistanceValidationMessage
		{
			get { return ResourceManager.GetString("Calibration_MeasurementResistanceValidationMessage", resourceCulture); }
		}

		public static string Calibration_MeasurementValidationTitle
		{
			get { return ResourceManager.GetString("Calibration_MeasurementValidationTitle", resourceCulture); }
		}

		public static string Calibration_MeasurementVoltageValidationMessage
		{
			get { return ResourceManager.GetString("Calibration_MeasurementVoltageValidationMessage", resourceCulture); }
		}

		public static string Calibration_MeasureResistanceUserStep
		{
			get { return ResourceManager.GetString("Calibration_MeasureResistanceUserStep", resourceCulture); }
		}

		public static string Calibration_MeasureUserStepTitle
		{
			get { return ResourceManager.GetString("Calibration_MeasureUserStepTitle", resourceCulture); }
		}

		public static string Calibration_MeasureVoltageUserStep
		{
			get { return ResourceManager.GetString("Calibration_MeasureVoltageUserStep", resourceCulture); }
		}

		public static string Calibration_MidPointTooltipWithRange
		{
			get { return ResourceManager.GetString("Calibration_MidPointTooltipWithRange", resourceCulture); }
		}

		public static string Calibration_MidPointUnitTemplate
		{
			get { return ResourceManager.GetString("Calibration_MidPointUnitTemplate", resourceCulture); }
		}

		public static string Calibration_MinPointTooltipWithRange
		{
			get { return ResourceManager.GetString("Calibration_MinPointTooltipWithRange", resourceCulture); }
		}

		public static string Calibration_MinPointUnitTemplate
		{
			get { return ResourceManager.GetString("Calibration_MinPointUnitTemplate", resourceCulture); }
		}

		public static string Calibration_OngoingMeasurement
		{
			get { return ResourceManager.GetString("Calibration_OngoingMeasurement", resourceCulture); }
		}

		public static string Calibration_OngoingMeasurementTitle
		{
			get { return ResourceManager.GetString("Calibration_OngoingMeasurementTitle", resourceCulture); }
		}

		public static string Calibration_PR100ResistanceSignal
		{
			get { return ResourceManager.GetString("Calibration_PR100ResistanceSignal", resourceCulture); }
		}

		public static string Calibration_RepeatMeasureOnValidation
		{
			get { return ResourceManager.GetString("Calibration_RepeatMeasureOnValidation", resourceCulture); }
		}

		public static string Calibration_ResetSettings
		{
			get { return ResourceManager.GetString("Calibration_ResetSettings", resourceCulture); }
		}

		public static string Calibration_ResistanceRangeMax
		{
			get { return ResourceManager.GetString("Calibration_ResistanceRangeMax", resourceCulture); }
		}

		public static string Calibration_ResistanceRangeMid
		{
			get { return ResourceManager.GetString("Calibration_ResistanceRangeMid", resourceCulture); }
		}

		public static string Calibration_ResistanceRangeMin
		{
			get { return ResourceManager.GetString("Calibration_ResistanceRangeMin", resourceCulture); }
		}

		public static string Calibration_SelectSettings
		{
			get { return ResourceManager.GetString("Calibration_SelectSettings", resourceCulture); }
		}

		public static string Calibration_SelectSettingsForType
		{
			get { return ResourceManager.GetString("Calibration_SelectSettingsForType", resourceCulture); }
		}

		public static string Calibration_SelectSettingsTitle
		{
			get { return ResourceManager.GetString("Calibration_SelectSettingsTitle", resourceCulture); }
		}

		public static string Calibration_SignalType
		{
			get { return ResourceManager.GetString("Calibration_SignalType", resourceCulture); }
		}

		public static string Calibration_SignalTypeTooltip
		{
			get { return ResourceManager.GetString("Calibration_SignalTypeTooltip", resourceCulture); }
		}

		public static string CalibrationFilterTimeout
		{
			get { return ResourceManager.GetString("CalibrationFilterTimeout", resourceCulture); }
		}

		public static string CalibrationIsNotMade
		{
			get { return ResourceManager.GetString("CalibrationIsNotMade", resourceCulture); }
		}

		public static string CalibrationNotSupportedForCurrentDeviceWithModules
		{
			get { return ResourceManager.GetString("CalibrationNotSupportedForCurrentDeviceWithModules", resourceCulture); }
		}

		public static string CanNotCreateVariableElement
		{
			get { return ResourceManager.GetString("CanNotCreateVariableElement", resourceCulture); }
		}

		public static string CanNotLoadPage
		{
			get { return ResourceManager.GetString("CanNotLoadPage", resourceCulture); }
		}

		public static string CanNotOpeFile
		{
			get { return ResourceManager.GetString("CanNotOpeFile", resourceCulture); }
		}

		public static string CannotOpenFileDueFormat
		{
			get { return ResourceManager.GetString("CannotOpenFileDueFormat", resourceCulture); }
		}

		public static string CantCreateReadOnlyStoreVariable
		{
			get { return ResourceManager.GetString("CantCreateReadOnlyStoreVariable", resourceCulture); }
		}

		public static string Category
		{
			get { return ResourceManager.GetString("Category", resourceCulture); }
		}

		public static string ChangeHistory
		{
			get { return ResourceManager.GetString("ChangeHistory", resourceCulture); }
		}

		public static string ChangePassword
		{
			get { return ResourceManager.GetString("ChangePassword", resourceCulture); }
		}

		public static string ChangePlatformSaveMessage
		{
			get { return ResourceManager.GetString("ChangePlatformSaveMessage", resourceCulture); }
		}

		public static string ChangeSize
		{
			get { return ResourceManager.GetString("ChangeSize", resourceCulture); }
		}

		public static string ChangeValue
		{
			get { return ResourceManager.GetString("ChangeValue", resourceCulture); }
		}

		public static string ChannelIsBroken
		{
			get { return ResourceManager.GetString("ChannelIsBroken", resourceCulture); }
		}

		public static string ChildElementOfMacroNotFound
		{
			get { return ResourceManager.GetString("ChildElementOfMacroNotFound", resourceCulture); }
		}

		public static string ChildElementOfMacroNotFoundWithoutParent
		{
			get { return ResourceManager.GetString("ChildElementOfMacroNotFoundWithoutParent", resourceCulture); }
		}

		public static string ChooseUpdate
		{
			get { return ResourceManager.GetString("ChooseUpdate", resourceCulture); }
		}

		public static Bitmap Clean_16
		{
			get { return (Bitmap)ResourceManager.GetObject("Clean_16", resourceCulture); }
		}

		public static string Clear
		{
			get { return ResourceManager.GetString("Clear", resourceCulture); }
		}

		public static string ClearFilterVariablesButtonTooltip
		{
			get { return ResourceManager.GetString("ClearFilterVariablesButtonTooltip", resourceCulture); }
		}

		public static string ColumnCountWrong
		{
			get { return ResourceManager.GetString("ColumnCountWrong", resourceCulture); }
		}

		public static Bitmap Combine_16
		{
			get { return (Bitmap)ResourceManager.GetObject("Combine_16", resourceCulture); }
		}

		public static Bitmap Combine_24
		{
			get { return (Bitmap)ResourceManager.GetObject("Combine_24", resourceCulture); }
		}

		public static string CommandBlockBufferOverflow
		{
			get { return ResourceManager.GetString("CommandBlockBufferOverflow", resourceCulture); }
		}

		public static string CommandNotSupported
		{
			get { return ResourceManager.GetString("CommandNotSupported", resourceCulture); }
		}

		public static string CommandReadError
		{
			get { return ResourceManager.GetString("CommandReadError", resourceCulture); }
		}

		public static string CommandWriteError
		{
			get { return ResourceManager.GetString("CommandWriteError", resourceCulture); }
		}

		public static string CommandWriteSuccess
		{
			get { return ResourceManager.GetString("CommandWriteSuccess", resourceCulture); }
		}

		public static Bitmap Comment_16
		{
			get { return (Bitmap)ResourceManager.GetObject("Comment_16", resourceCulture); }
		}

		public static Bitmap Comment_24
		{
			get { return (Bitmap)ResourceManager.GetObject("Comment_24", resourceCulture); }
		}

		public static string CommonParametersCategory
		{
			get { return ResourceManager.GetString("CommonParametersCategory", resourceCulture); }
		}

		public static string CommunicationInterfaceType
		{
			get { return ResourceManager.GetString("CommunicationInterfaceType", resourceCulture); }
		}

		public static string CompilerCanNotDefineElementType
		{
			get { return ResourceManager.GetString("CompilerCanNotDefineElementType", resourceCulture); }
		}

		public static string CompilerFactoryNotDefined
		{
			get { return ResourceManager.GetString("CompilerFactoryNotDefined", resourceCulture); }
		}

		public static string CompilerRecursionMessage
		{
			get { return ResourceManager.GetString("CompilerRecursionMessage", resourceCulture); }
		}

		public static string ComponentConverted
		{
			get { return ResourceManager.GetString("ComponentConverted", resourceCulture); }
		}

		public static string ComponentConvertionError
		{
			get { return ResourceManager.GetString("ComponentConvertionError", resourceCulture); }
		}

		public static string ComponentGroupMissing
		{
			get { return ResourceManager.GetString("ComponentGroupMissing", resourceCulture); }
		}

		public static string ComponentLoadedToLibrary
		{
			get { return ResourceManager.GetString("ComponentLoadedToLibrary", resourceCulture); }
		}

		public static string ComponentLoadToLibraryAccessError
		{
			get { return ResourceManager.GetString("ComponentLoadToLibraryAccessError", resourceCulture); }
		}

		public static string ComponentManager
		{
			get { return ResourceManager.GetString("ComponentManager", resourceCulture); }
		}

		public static string ComponentManagerOnlineProxyDisposed
		{
			get { return ResourceManager.GetString("ComponentManagerOnlineProxyDisposed", resourceCulture); }
		}

		public static string ComponentMetaDataMissingFileError
		{
			get { return ResourceManager.GetString("ComponentMetaDataMissingFileError", resourceCulture); }
		}

		public static string ComponentMissingFileError
		{
			get { return ResourceManager.GetString("ComponentMissingFileError", resourceCulture); }
		}

		public static string ComponentRemoved
		{
			get { return ResourceManager.GetString("ComponentRemoved", resourceCulture); }
		}

		public static string ComponentRemoveError
		{
			get { return ResourceManager.GetString("ComponentRemoveError", resourceCulture); }
		}

		public static string Components
		{
			get { return ResourceManager.GetString("Components", resourceCulture); }
		}

		public static Bitmap Components_16
		{
			get { return (Bitmap)ResourceManager.GetObject("Components_16", resourceCulture); }
		}

		public static Bitmap Components_24
		{
			get { return (Bitmap)ResourceManager.GetObject("Components_24", resourceCulture); }
		}

		public static string ComponentSuccesfullyLoaded
		{
			get { return ResourceManager.GetString("ComponentSuccesfullyLoaded", resourceCulture); }
		}

		public static string ConfigurationMustContainAtLeastOneDevice
		{
			get { return ResourceManager.GetString("ConfigurationMustContainAtLeastOneDevice", resourceCulture); }
		}

		public static string ConfirmPassword
		{
			get { return ResourceManager.GetString("ConfirmPassword", resourceCulture); }
		}

		public static string ConnectedDeviceNotEqualsProjectDevice
		{
			get { return ResourceManager.GetString("ConnectedDeviceNotEqualsProjectDevice", resourceCulture); }
		}

		public static string ConnectingElements
		{
			get { return ResourceManager.GetString("ConnectingElements", resourceCulture); }
		}

		public static string ConnectingVariables
		{
			get { return ResourceManager.GetString("ConnectingVariables", resourceCulture); }
		}

		public static Bitmap ConnectionSerial_16
		{
			get { return (Bitmap)ResourceManager.GetObject("ConnectionSerial_16", resourceCulture); }
		}

		public static Bitmap ConnectionSerial_24
		{
			get { return (Bitmap)ResourceManager.GetObject("ConnectionSerial_24", resourceCulture); }
		}

		public static string ConsistencyValidationErrorFileNameLengthIsTooLarge
		{
			get { return ResourceManager.GetString("ConsistencyValidationErrorFileNameLengthIsTooLarge", resourceCulture); }
		}

		public static string ConsistencyValidationErrorHashTypeMismatch
		{
			get { return ResourceManager.GetString("ConsistencyValidationErrorHashTypeMismatch", resourceCulture); }
		}

		public static string ConsistencyValidationErrorMissingProperty
		{
			get { return ResourceManager.GetString("ConsistencyValidationErrorMissingProperty", resourceCulture); }
		}

		public static string ConsistencyValidationErrorMissingRootNode
		{
			get { return ResourceManager.GetString("ConsistencyValidationErrorMissingRootNode", resourceCulture); }
		}

		public static string ConsistencyValidationErrorNameTypeMismatch
		{
			get { return ResourceManager.GetString("ConsistencyValidationErrorNameTypeMismatch", resourceCulture); }
		}

		public static string ConsistencyValidationErrorNodesMustBeInputs
		{
			get { return ResourceManager.GetString("ConsistencyValidationErrorNodesMustBeInputs", resourceCulture); }
		}

		public static Bitmap Constant_16
		{
			get { return (Bitmap)ResourceManager.GetObject("Constant_16", resourceCulture); }
		}

		public static Bitmap Constant_24
		{
			get { return (Bitmap)ResourceManager.GetObject("Constant_24", resourceCulture); }
		}

		public static string ConstantString
		{
			get { return ResourceManager.GetString("ConstantString", resourceCulture); }
		}

		public static string ContainerDescriptionNotFound
		{
			get { return ResourceManager.GetString("ContainerDescriptionNotFound", resourceCulture); }
		}

		public static string ContainerDescriptionValidationError
		{
			get { return ResourceManager.GetString("ContainerDescriptionValidationError", resourceCulture); }
		}

		public static string ContainerFileNotDefined
		{
			get { return ResourceManager.GetString("ContainerFileNotDefined", resourceCulture); }
		}

		public static string ContainerHasFewEntriesInLinker
		{
			get { return ResourceManager.GetString("ContainerHasFewEntriesInLinker", resourceCulture); }
		}

		public static string ContainerHasNoNodeWithModeParamIdError
		{
			get { return ResourceManager.GetString("ContainerHasNoNodeWithModeParamIdError", resourceCulture); }
		}

		public static string ContainerNameNotUnique
		{
			get { return ResourceManager.GetString("ContainerNameNotUnique", resourceCulture); }
		}

		public static string ContainerParameterNotFound
		{
			get { return ResourceManager.GetString("ContainerParameterNotFound", resourceCulture); }
		}

		public static string Contains
		{
			get { return ResourceManager.GetString("Contains", resourceCulture); }
		}

		public static string ConvertComponents
		{
			get { return ResourceManager.GetString("ConvertComponents", resourceCulture); }
		}

		public static Bitmap ConvertToBit_16
		{
			get { return (Bitmap)ResourceManager.GetObject("ConvertToBit_16", resourceCulture); }
		}

		public static Bitmap ConvertToBit_24
		{
			get { return (Bitmap)ResourceManager.GetObject("ConvertToBit_24", resourceCulture); }
		}

		public static Bitmap ConvertToFloat_16
		{
			get { return (Bitmap)ResourceManager.GetObject("ConvertToFloat_16", resourceCulture); }
		}

		public static Bitmap ConvertToFloat_24
		{
			get { return (Bitmap)ResourceManager.GetObject("ConvertToFloat_24", resourceCulture); }
		}

		public static Bitmap ConvertToInt_16
		{
			get { return (Bitmap)ResourceManager.GetObject("ConvertToInt_16", resourceCulture); }
		}

		public static Bitmap ConvertToInt_24
		{
			get { return (Bitmap)ResourceManager.GetObject("ConvertToInt_24", resourceCulture); }
		}

		public static Bitmap Copy_16
		{
			get { return (Bitmap)ResourceManager.GetObject("Copy_16", resourceCulture); }
		}

		public static Bitmap Copy_24
		{
			get { return (Bitmap)ResourceManager.GetObject("Copy_24", resourceCulture); }
		}

		public static string CopyingElementsToMacro
		{
			get { return ResourceManager.GetString("CopyingElementsToMacro", resourceCulture); }
		}

		public static string CopyString
		{
			get { return ResourceManager.GetString("CopyString", resourceCulture); }
		}

		public static string CopyToClipboard
		{
			get { return ResourceManager.GetString("CopyToClipboard", resourceCulture); }
		}

		public static string CouldNotChangeVariableTypeBecauseAllRegistersBusy
		{
			get { return ResourceManager.GetString("CouldNotChangeVariableTypeBecauseAllRegistersBusy", resourceCulture); }
		}

		public static string CouldNotSwitchToDevice
		{
			get { return ResourceManager.GetString("CouldNotSwitchToDevice", resourceCulture); }
		}

		public static string CreateNewVariable
		{
			get { return ResourceManager.GetString("CreateNewVariable", resourceCulture); }
		}

		public static string CreateStFunctionText
		{
			get { return ResourceManager.GetString("CreateStFunctionText", resourceCulture); }
		}

		public static string CreateVariable
		{
			get { return ResourceManager.GetString("CreateVariable", resourceCulture); }
		}

		public static string CreationDate
		{
			get { return ResourceManager.GetString("CreationDate", resourceCulture); }
		}

		public static string CriticalUpdates
		{
			get { return ResourceManager.GetString("CriticalUpdates", resourceCulture); }
		}

		public static string CurrentUnit
		{
			get { return ResourceManager.GetString("CurrentUnit", resourceCulture); }
		}

		public static Bitmap Debug_16
		{
			get { return (Bitmap)ResourceManager.GetObject("Debug_16", resourceCulture); }
		}

		public static Bitmap Debug_24
		{
			get { return (Bitmap)ResourceManager.GetObject("Debug_24", resourceCulture); }
		}

		public static string DefaultMappingParameterEnumValue
		{
			get { return ResourceManager.GetString("DefaultMappingParameterEnumValue", resourceCulture); }
		}

		public static string DefaultPrgSizeMorePermissible
		{
			get { return ResourceManager.GetString("DefaultPrgSizeMorePermissible", resourceCulture); }
		}

		public static string DefaultValueLessMinimum
		{
			get { return ResourceManager.GetString("DefaultValueLessMinimum", resourceCulture); }
		}

		public static string DefaultValueMoreMaximum
		{
			get { return ResourceManager.GetString("DefaultValueMoreMaximum", resourceCulture); }
		}

		public static string DefaultVariables
		{
			get { return ResourceManager.GetString("DefaultVariables", resourceCulture); }
		}

		public static string DefineMoreOneVariablesForContainer
		{
			get { return ResourceManager.GetString("DefineMoreOneVariablesForContainer", resourceCulture); }
		}
	}
}
