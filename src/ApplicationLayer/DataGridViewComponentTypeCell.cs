namespace ProgramRelayFBD.ApplicationLayer
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using Owen.General;
	using ProgramRelayFBD.Properties;

	public class DataGridViewComponentTypeCell : DataGridViewImageCell
	{
		#region Static members

		/// <summary>
		/// One image per ComponentTypesEnum value; Device maps to null, so such cells show no
		/// image.
		/// </summary>
		public static Dictionary<ComponentTypesEnum, Image> ImageDictionary = new();

		#endregion

		#region Constructors

		static DataGridViewComponentTypeCell()
		{
			ImageDictionary.Add(ComponentTypesEnum.Device, null);
			ImageDictionary.Add(ComponentTypesEnum.Macro, Resources.Macro_16);
			ImageDictionary.Add(ComponentTypesEnum.Folder, Resources.DeviceTemplate_16);
			// Fails type initialization if an enum value was added without an entry here, so a
			// missing image shows up at first use rather than as a lookup error while painting.
			// The library's enum also holds the filter value All, which no component is, and
			// other names of the same types.
			if(Enum.GetValues(typeof(ComponentTypesEnum)).Cast<ComponentTypesEnum>().Any(type => type != ComponentTypesEnum.All && !ImageDictionary.ContainsKey(type)))
				throw new KeyNotFoundException(nameof(ImageDictionary));
		}

		public DataGridViewComponentTypeCell()
		{
		}

		#endregion

		#region Protected members

		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
			TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter,
			DataGridViewDataErrorContexts context)
		{
			// An unset cell value shows no image instead of failing the enum cast.
			if(value is null)
				return null;
			return ImageDictionary[(ComponentTypesEnum)value];
		}

		#endregion

		#region Public members

		public override Type ValueType
		{
			get => typeof(ComponentTypesEnum);
			// Only ComponentTypesEnum is accepted, so the column cannot be rebound to another
			// value type.
			set
			{
				if(value != typeof(ComponentTypesEnum))
					throw new FormatException();
			}
		}

		#endregion
	}
}
