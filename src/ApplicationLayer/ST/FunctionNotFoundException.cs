using System;

namespace ProgramRelayFBD.ApplicationLayer.ST
{
	/// <summary>
	/// The function asked for is not in the project's function repository.
	/// </summary>
	public sealed class FunctionNotFoundException : Exception
	{
		public FunctionNotFoundException(string message) : base(message) { }
	}
}
