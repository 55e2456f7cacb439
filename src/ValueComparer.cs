using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Compares items by a list of key values, in order: equal when every key is equal, ordered by the
/// first key that differs. Null items and null keys are allowed and come first.
/// </summary>
public class ValueComparer<T> : IComparer<T>, IEqualityComparer<T>
{
	private readonly Func<T, object>[] keys;

	public ValueComparer(params Func<T, object>[] keys)
	{
		this.keys = keys;
	}

	public virtual int Compare(T x, T y)
	{
		if (x == null || y == null)
			return x == null ? (y == null ? 0 : -1) : 1;
		foreach (var key in keys) {
			int result = Comparer.Default.Compare(key(x), key(y));
			if (result != 0)
				return result;
		}
		return 0;
	}

	public bool Equals(T x, T y)
	{
		if (x == null || y == null)
			return x == null && y == null;
		foreach (var key in keys)
			if (!object.Equals(key(x), key(y)))
				return false;
		return true;
	}

	public int GetHashCode(T item)
	{
		int hash = 17;
		if (item != null)
			foreach (var key in keys) {
				var value = key(item);
				hash = hash * 31 + (value == null ? 0 : value.GetHashCode());
			}
		return hash;
	}
}

/// <summary>The same keys in reverse order: greatest first.</summary>
public class ValueComparerDescending<T> : ValueComparer<T>
{
	public ValueComparerDescending(params Func<T, object>[] keys) : base(keys)
	{
	}

	public override int Compare(T x, T y)
	{
		return base.Compare(y, x);
	}
}
