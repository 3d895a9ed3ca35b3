/*
 * Builds identifier strings for the input and output parameters of a logic container. Each name is
 * IN_ or OUT_, with DES_ in front for the descriptor variants, followed by the container instance
 * part and then the parameter id.
 */
using Owen.ProgrammableRelay.ContainersVer2;
using System;
using System.Linq;
using System.Text;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	public class GenerateLogicParameterNameService
	{
		/// <summary>
		/// Задает префикс для Id выходного параметра логического контейнера
		/// </summary>
		private const string DescriptorNodeValueOutputSecondPart = "OUT_";

		/// <summary>
		/// Задает префикс для Id входного параметра логического контейнера
		/// </summary>
		private const string DescriptorNodeValueInputSecondPart = "IN_";

		public string GetInputParameterName(ParameterLocation location)
		{
			// A null or empty container name throws ArgumentNullException whose parameter name is
			// ContainerName.
			if (string.IsNullOrEmpty(location.ContainerName))
			{
				throw new ArgumentNullException(nameof(location.ContainerName));
			}

			var nameBuilder = new StringBuilder(DescriptorNodeValueInputSecondPart);
			AppendContainerInstance(nameBuilder, location);
			nameBuilder.Append(location.ParameterId);
			return nameBuilder.ToString();
		}

		public string GetOutputParameterName(ParameterLocation location)
		{
			if (string.IsNullOrEmpty(location.ContainerName))
			{
				throw new ArgumentNullException(nameof(location.ContainerName));
			}

			// Differs from GetInputParameterName only in the OUT_ prefix.
			var nameBuilder = new StringBuilder(DescriptorNodeValueOutputSecondPart);
			AppendContainerInstance(nameBuilder, location);
			nameBuilder.Append(location.ParameterId);
			return nameBuilder.ToString();
		}

		public string GetInputParameterDescriptiorName(ParameterLocation location)
		{
			if (string.IsNullOrEmpty(location.ContainerName))
			{
				throw new ArgumentNullException(nameof(location.ContainerName));
			}

			// Same layout as the input name with DES_ in front, for example DES_IN_C_12.
			StringBuilder nameBuilder = new StringBuilder(@"DES_");
			nameBuilder.Append(DescriptorNodeValueInputSecondPart);

			AppendContainerInstance(nameBuilder, location);
			nameBuilder.Append(location.ParameterId);
			return nameBuilder.ToString();
		}

		public string GetOutputParameterDescriptiorName(ParameterLocation location)
		{
			if (string.IsNullOrEmpty(location.ContainerName))
			{
				throw new ArgumentNullException(nameof(location.ContainerName));
			}

			StringBuilder nameBuilder = new StringBuilder(@"DES_");
			nameBuilder.Append(DescriptorNodeValueOutputSecondPart);

			AppendContainerInstance(nameBuilder, location);
			nameBuilder.Append(location.ParameterId);
			return nameBuilder.ToString();
		}

		private static void AppendContainerInstance(StringBuilder nameBuilder, ParameterLocation location)
		{
			// Only a name containing '$' contributes, and only its text after the last '$' plus an
			// underscore. ContainerName "A$B$C" with ParameterId 12 gives IN_C_12, a name without
			// '$' gives IN_12, and "A$" gives IN__12.
			if (!location.ContainerName.Contains('$'))
			{
				return;
			}

			var shortName = location.ContainerName.Split('$').Last();
			nameBuilder.Append(shortName);
			nameBuilder.Append("_");
		}
	}
}
