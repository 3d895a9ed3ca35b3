/*
 * A simulation clock that moves only when told to. It holds the default DateTime until ResetTo
 * sets it, and Add shifts it by the given span.
 */
using System;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer.Helper;

internal sealed class SimulatorDateTimeProvider : IDateTimeProvider
{
	#region Nested Data

	private DateTime _currenDateTime;

	#endregion
	#region Implementation of IDateTimeProvider

	/// <inheritdoc />
	public DateTime GetCurrentDateTime() => _currenDateTime;

	/// <inheritdoc />
	public void ResetTo(DateTime dateTime) => _currenDateTime = dateTime;

	/// <inheritdoc />
	public void Add(TimeSpan timeSpan) => _currenDateTime = _currenDateTime.Add(timeSpan);

	#endregion
}
