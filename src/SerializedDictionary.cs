/*
 * Stores a key-value map as two parallel serialized lists so that a Unity-serialized object can
 * hold it. A key's index in one list is its value's index in the other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SerializedDictionary<Key, Value>
{
	[SerializeField]
	private List<Key> keys = new List<Key>();

	[SerializeField]
	private List<Value> values = new List<Value>();

	/// <summary>
	/// Returns the key list's length, which equals the value count while the two lists stay
	/// parallel.
	/// </summary>
	public int Count => keys.Count;

	public void Remove(Key key)
	{
		if (keys.Contains(key))
		{
			int index = keys.IndexOf(key);
			keys.RemoveAt(index);
			values.RemoveAt(index);
		}
	}

	public bool TryGetValue(Key key, out Value value)
	{
		// If the lists differ in length, both are wiped and the lookup fails with the default
		// value.
		if (keys.Count != values.Count)
		{
			keys.Clear();
			values.Clear();
			value = default(Value);
			return false;
		}
		if (!keys.Contains(key))
		{
			value = default(Value);
			return false;
		}
		int index = keys.IndexOf(key);
		value = values[index];
		return true;
	}

	public Value Get(Key key)
	{
		if (!keys.Contains(key))
		{
			return default(Value);
		}
		int index = keys.IndexOf(key);
		return values[index];
	}

	public void Set(Key key, Value value)
	{
		// A new key is appended to both lists at once, which keeps the indices aligned. An
		// existing key has its value overwritten in place.
		if (!keys.Contains(key))
		{
			keys.Add(key);
			values.Add(value);
			return;
		}
		int index = keys.IndexOf(key);
		values[index] = value;
	}
}
