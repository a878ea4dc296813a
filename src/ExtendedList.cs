/*
 * Wraps a generic List that the constructor creates empty.
 */
using System.Collections.Generic;

public class ExtendedList<T>
{
	List<T> list;

	public ExtendedList(T t)
	{
		list = new List<T>();
	}
}
