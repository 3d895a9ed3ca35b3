namespace ProgramRelayFBD.ApplicationLayer
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using ProgramRelayFBD.Properties;

	/// <summary>
	/// Represents a <see cref="System.Windows.Forms.DataGridViewImageCell"/> that is capable of
	/// displaying images stored in GIF format.
	/// </summary>
	/// <remarks>
	/// This cell,  by itself, can display animated GIFs,  but it cannot animate these
	/// GIFs itself.  In order to animate the GIFs, attach it to a
	/// <see cref="System.Windows.Forms.DataGridViewColumn"/> of type
	/// <see cref="DataGridViewGifColumn"/>.
	/// </remarks>
	public class DataGridViewGifCell : DataGridViewImageCell
	{
		/// <summary>
		/// The image used when the value stored in the cell is an instance of
		/// <see cref="System.Boolean"/> equal to <see langword="true"/>.
		/// </summary>
		private static readonly Image _okImage = Resources.OK_16;

		/// <summary>
		/// Row of the last paint that registered this cell as animated, or -1 when none.
		/// </summary>
		private int _key;

		private readonly Lazy<Dictionary<int, DataGridViewGifCell>> _animatedCells;
		private readonly Lazy<Image> _loadingGif;

		public DataGridViewGifCell()
			: base()
		{
			_key = -1;
			// Resolved lazily because the cell is not yet attached to a grid or column when it is
			// constructed; it throws if the owning column is not a DataGridViewGifColumn.
			_animatedCells = new Lazy<Dictionary<int, DataGridViewGifCell>>(() =>
				(DataGridView?.Columns[ColumnIndex] as DataGridViewGifColumn)?.AnimatedCells
				?? throw new InvalidOperationException());
			_loadingGif = new Lazy<Image>(() =>
				(DataGridView?.Columns[ColumnIndex] as DataGridViewGifColumn)?.LoadingGif
				?? throw new InvalidOperationException());
		}

		private Image GetImage(object value)
		{
			// A null value means still loading and shows the animated GIF; false shows nothing.
			if(value is null)
				return _loadingGif.Value;
			if((bool?)value == true)
				return _okImage;
			return null;
		}

		/// <summary>
		/// Represents the type of values stored in the cell.
		/// </summary>
		/// <value>
		/// Always returns <see cref="System.Nullable{System.Boolean}"/>.
		/// </value>
		/// <exception cref="System.FormatException">
		/// This property cannot be set to a type that is not <see cref="System.Nullable{System.Boolean}"/>.
		/// </exception>
		public override Type ValueType
		{
			get => typeof(bool?);
			set
			{
				if(value != typeof(bool?))
					throw new FormatException();
			}
		}

		protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
			System.ComponentModel.TypeConverter valueTypeConverter,
			System.ComponentModel.TypeConverter formattedValueTypeConverter,
			DataGridViewDataErrorContexts context) =>
				GetImage(value);

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
			DataGridViewElementStates elementState, object value, object formattedValue, string errorText,
			DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle,
			DataGridViewPaintParts paintParts)
		{
			if(value is null)
			{
				// The old row is dropped only if its value has since become non-null, so a
				// still-loading row stays registered under its own index.
				if(_key != -1
					&& _animatedCells.Value.ContainsKey(_key)
					&& DataGridView.Rows[_key].Cells[ColumnIndex].Value != null)
				{
					_animatedCells.Value.Remove(_key);
				}
				_key = rowIndex;
				// Registering the row makes the column's timer keep invalidating it so the GIF
				// frames advance.
				_animatedCells.Value[_key] = this;
			}
			else if(_animatedCells.Value.ContainsKey(rowIndex))
			{
				// A row that got a value stops being repainted by the timer.
				_animatedCells.Value.Remove(rowIndex);
			}
			base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState,
				value, formattedValue, errorText, cellStyle,
				advancedBorderStyle, paintParts);
		}
		public override object Clone()
		{
			var result = (DataGridViewGifCell)base.Clone();
			// A clone must not share the source cell's registered row, or it could remove that
			// row's entry.
			result._key = -1;
			return result;
		}
	}
}
