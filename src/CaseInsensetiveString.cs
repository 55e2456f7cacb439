/*
 * Wraps a string so that equality and hashing ignore case by ordinal rules, letting it key
 * dictionaries and sets; implicit conversions let it stand in for a string either way.
 */
using System;

/// <summary>
/// A user name that compares without regard to case. It converts to and from string both ways and
/// may hold null.
/// </summary>
public struct CaseInsensetiveString : IEquatable<CaseInsensetiveString>
{
	private readonly string value;

	public CaseInsensetiveString(string value)
	{
		this.value = value;
	}

	public static implicit operator CaseInsensetiveString(string value)
	{
		return new CaseInsensetiveString(value);
	}

	public static implicit operator string(CaseInsensetiveString value)
	{
		return value.value;
	}

	public bool Equals(CaseInsensetiveString other)
	{
		return string.Equals(value, other.value, StringComparison.OrdinalIgnoreCase);
	}

	public override bool Equals(object obj)
	{
		// A plain string compares as well, so "Ann" equals a wrapped "ANN".
		return obj is CaseInsensetiveString && Equals((CaseInsensetiveString)obj)
			|| obj is string && Equals(new CaseInsensetiveString((string)obj));
	}

	public override int GetHashCode()
	{
		// Null, as in a default instance, hashes to 0, and two nulls are equal.
		return value == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(value);
	}

	public static bool operator ==(CaseInsensetiveString a, CaseInsensetiveString b)
	{
		return a.Equals(b);
	}

	public static bool operator !=(CaseInsensetiveString a, CaseInsensetiveString b)
	{
		return !a.Equals(b);
	}

	public override string ToString()
	{
		return value;
	}
}
