/*
 * Base for steps that adjust a pasted variable against the variables already in the target, plus
 * factories for the step lists. Both lists hold the adapter that renews clashing ids. A device
 * document also gets NetworkVariableAdapter, which needs the network device info, while a macro
 * gets only the common step.
 */
using System.Collections.Generic;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Services.PasteToDiagram
{
	internal abstract class VariableToProjectAdapter
	{
		public abstract BaseVariableInfo AdaptVariable(BaseVariableInfo variable, IEnumerable<BaseVariableInfo> currentVariables);

		public static IEnumerable<VariableToProjectAdapter> GetVariableAdaptersForDocument(INetworkDevicesInfo networkDevicesInfo)
		{
			var result = GetCommonVariableAdapters();
			result.Add(new NetworkVariableAdapter(networkDevicesInfo ?? throw new System.ArgumentNullException(nameof(networkDevicesInfo))));
			return result;
		}

		public static IEnumerable<VariableToProjectAdapter> GetVariableAdaptersForMacro()
		{
			return GetCommonVariableAdapters();
		}

		private static List<VariableToProjectAdapter> GetCommonVariableAdapters()
		{
			var result = new List<VariableToProjectAdapter>
			{
				new CloneVariableOnSameIdAndDifferentType(),
			};

			return result;
		}
	}
}
