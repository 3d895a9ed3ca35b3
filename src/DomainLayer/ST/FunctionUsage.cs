/*
 * Value object recording one place where a function occurs in text: its line, its position on that
 * line, the matched text and its length.
 */
namespace ProgramRelayFBD.DomainLayer.ST;

using System;
using System.Collections.Generic;

using Owen.General;

public sealed class FunctionUsage : ValueObject<FunctionUsage>
{
    public Guid FunctionUId { get; }

    public int LineNumber { get; }

    public int LinePosition { get; }

    public int Length { get; }

    public string Text { get; }

	public FunctionUsage(Guid functionUId, int lineNumber, int linePosition, string text, int length)
	{
		// Zero is accepted for each numeric argument; only values below zero throw, and each
		// exception names the offending parameter.
		if (length < 0)
		{
			throw new ArgumentOutOfRangeException(nameof(length));
		}

		if (lineNumber < 0)
		{
			throw new ArgumentOutOfRangeException(nameof(lineNumber));
		}

		if (linePosition < 0)
		{
			throw new ArgumentOutOfRangeException(nameof(linePosition));
		}

        FunctionUId = functionUId;
        LineNumber = lineNumber;
		LinePosition = linePosition;
		Text = text;
		Length = length;
	}

	/// <summary>
	/// Equality uses the function Guid, line, position and text; Length is left out, so usages that
	/// differ only in length compare equal.
	/// </summary>
	protected override IEnumerable<object> GetEqualityAttributes()
    {
        yield return FunctionUId;
		yield return LineNumber;
        yield return LinePosition;
		yield return Text;
    }
}
