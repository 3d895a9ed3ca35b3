/*
 * Serializable pair of a version number and an arbitrary object, both fixed at construction.
 */
using System;

namespace ProgramRelayFBD.Serialization
{
	[Serializable]
	internal sealed class VersionSection
	{
		private readonly uint version;
		private readonly object obj;

		internal uint Version => version;
		internal object Object => obj;
		internal VersionSection(uint version, object obj)
		{
			this.version = version;
			this.obj = obj;
		}
	}
}
