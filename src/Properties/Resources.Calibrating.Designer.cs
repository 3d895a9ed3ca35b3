namespace ProgramRelayFBD.Properties
{
	public partial class Resources
	{
		public static string CalibrationTitle
		{
			get { return ResourceManager.GetString("CalibrationTitle", resourceCulture); }
		}

		public static string Channel_type
		{
			get { return ResourceManager.GetString("Channel_type", resourceCulture); }
		}

		public static string Conversion_operation_mode
		{
			get { return ResourceManager.GetString("Conversion_operation_mode", resourceCulture); }
		}

		public static string CSC_Parameter_read
		{
			get { return ResourceManager.GetString("CSC_Parameter_read", resourceCulture); }
		}

		public static string CSC_Parameter_write
		{
			get { return ResourceManager.GetString("CSC_Parameter_write", resourceCulture); }
		}

		public static string CSC_Parameter_write_format
		{
			get { return ResourceManager.GetString("CSC_Parameter_write_format", resourceCulture); }
		}

		public static string CSC_The_device_does_not_support_embedded_programming_FBD_logic
		{
			get { return ResourceManager.GetString("CSC_The_device_does_not_support_embedded_programming_FBD_logic", resourceCulture); }
		}

		public static string CSC_Unknown_device
		{
			get { return ResourceManager.GetString("CSC_Unknown_device", resourceCulture); }
		}

		public static string CSC_Warning
		{
			get { return ResourceManager.GetString("CSC_Warning", resourceCulture); }
		}

		public static string Prm200Output
		{
			get { return ResourceManager.GetString("Prm200Output", resourceCulture); }
		}

		public static string ProjectWasNotCompiled
		{
			get { return ResourceManager.GetString("ProjectWasNotCompiled", resourceCulture); }
		}

		public static string SConfigurationIsNoteCorrectCoonectTheDeviceWOutputs
		{
			get { return ResourceManager.GetString("SConfigurationIsNoteCorrectCoonectTheDeviceWOutputs", resourceCulture); }
		}

		public static string SExtendedVersionMissing
		{
			get { return ResourceManager.GetString("SExtendedVersionMissing", resourceCulture); }
		}

		public static string SNvCalibrationFlag
		{
			get { return ResourceManager.GetString("SNvCalibrationFlag", resourceCulture); }
		}

		public static string Time_filtering
		{
			get { return ResourceManager.GetString("Time_filtering", resourceCulture); }
		}
	}
}
