/*
 * Maps a parameter's textual type and size to a CLR type or to the relay's VariableType. Type
 * names are matched case-insensitively, and the size text is parsed by
 * ParseWithHexRecognitionAsInt. Any unmatched type or size ends in NotSupportedException.
 */
using System;
using Owen.DeviceContainersVer2;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	internal sealed class ParameterTypeConverter
	{
		public static Type ConvertTo(string parameterType, string typeSize)
		{
			// typeSize is checked before parameterType, so when both are null the exception names
			// typeSize.
			if (typeSize == null)
			{
				throw new ArgumentNullException(nameof(typeSize));
			}

			if (parameterType == null)
			{
				throw new ArgumentNullException(nameof(parameterType));
			}

			var size = typeSize.ParseWithHexRecognitionAsInt();

			switch (parameterType.ToUpperInvariant())
			{
				case "UNSIGNED":
					if (size == 1)
					{
						return typeof(byte);
					}

					if (size == 2)
					{
						return typeof(ushort);
					}

					if (size == 4)
					{
						return typeof(uint);
					}

					throw new NotSupportedException();
				// ENUM sizes are compared against upper bounds, while the other integer kinds need
				// an exact 1, 2 or 4. ENUM 12 gives ushort, ENUM 20 falls in the 17 to 24 gap and
				// throws, and ENUM 0 still gives byte.
				case "ENUM":
					if (size <= 8)
					{
						return typeof(byte);
					}

					if (size <= 16)
					{
						return typeof(ushort);
					}

					if (size <= 24)
					{
						throw new NotSupportedException();
					}

					if (size <= 32)
					{
						return typeof(uint);
					}

					throw new NotSupportedException();
				case "SIGNED":
					if (size == 4)
					{
						return typeof(int);
					}

					if (size == 2)
					{
						return typeof(short);
					}

					if (size == 1)
					{
						return typeof(sbyte);
					}

					throw new NotSupportedException();

				case "FLOAT":
					return typeof(float);

				case "DATETIME":
					return typeof(UInt32);

				case "STRING":
					return typeof(string);
			}

			throw new NotSupportedException();
		}

		public static VariableType ConvertToVariableType(string parameterType, string typeSize)
		{
			if (typeSize == null)
			{
				throw new ArgumentNullException(nameof(typeSize));
			}

			if (parameterType == null)
			{
				throw new ArgumentNullException(nameof(parameterType));
			}

			var size = typeSize.ParseWithHexRecognitionAsInt();

			switch (parameterType.ToUpperInvariant())
			{
				case "ENUM":
					// Here ENUM size 1 becomes Bool, whereas ConvertTo returns byte for it.
					if (size == 1)
					{
						return VariableType.Bool;
					}
					if (size <= 8)
					{
						return VariableType.Bit8;
					}
					if (size <= 16)
					{
						return VariableType.Bit16;
					}
					if (size <= 24)
					{
						throw new NotSupportedException();
					}
					if (size <= 32)
					{
						return VariableType.Bit32;
					}
					break;
				// SIGNED and UNSIGNED share widths, so the sign is not kept in VariableType.
				// STRING has no case here and throws.
				case "UNSIGNED":
				case "SIGNED":
					if (size == 1)
					{
						return VariableType.Bit8;
					}
					if (size == 2)
					{
						return VariableType.Bit16;
					}
					if (size == 4)
					{
						return VariableType.Bit32;
					}
					break;
				case "DATETIME":
					return VariableType.Bit32;
				case "FLOAT":
					return VariableType.Float32;
			}

			throw new NotSupportedException();
		}
	}
}
