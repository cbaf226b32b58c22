/*
 * Wraps an array of values with a label that shows the element count, and grows the array by
 * appending.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class DataGroup<T>
{
	public T[] values;

	public string label = string.Empty;

	/// <summary>
	/// The values array starts null with the label 'NULL', and Append treats null the same as
	/// empty.
	/// </summary>
	public DataGroup()
	{
		values = null;
		label = "NULL";
	}

	/// <summary>
	/// values must not be null here, because its length builds the label.
	/// </summary>
	public DataGroup(T[] values)
	{
		this.values = values;
		label = $"Elements: {this.values.Length}";
	}

	/// <summary>
	/// A null or empty group takes newValues as it is, without copying. Otherwise a new combined
	/// array replaces values, so appending 3 values to 2 gives 'Elements: 5'.
	/// </summary>
	public void Append(T[] newValues)
	{
		if (values == null || values.Length == 0)
		{
			values = newValues;
			label = $"Elements: {values.Length}";
			return;
		}
		List<T> list = values.ToList();
		list.AddRange(newValues.ToList());
		values = list.ToArray();
		label = $"Elements: {values.Length}";
	}

	/// <summary>
	/// Each single append copies the whole array, so building n elements this way costs O(n²).
	/// </summary>
	public void Append(T newValue)
	{
		if (values == null || values.Length == 0)
		{
			values = new T[1] { newValue };
			label = $"Elements: {values.Length}";
			return;
		}
		List<T> list = values.ToList();
		list.Add(newValue);
		values = list.ToArray();
		label = $"Elements: {values.Length}";
	}
}
