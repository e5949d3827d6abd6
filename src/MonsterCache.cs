/*
 * A static pool of spare instances keyed by the prefab they came from. Dequeue removes and returns
 * the first match or null, and Clear destroys every pooled object.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterCache
{
	private struct Record
	{
		public GameObject prefab;

		public GameObject go;

		public Record(GameObject prefab, GameObject go)
		{
			this.prefab = prefab;
			this.go = go;
		}
	}

	private static List<Record> list = new List<Record>();

	public static void Enqueue(GameObject prefab, GameObject go)
	{
		list.Add(new Record(prefab, go));
	}

	public static GameObject Dequeue(GameObject prefab)
	{
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].prefab == prefab)
			{
				GameObject go = list[i].go;
				QuickRemove(i);
				return go;
			}
		}
		return null;
	}

	public static void Clear()
	{
		for (int i = 0; i < list.Count; i++)
		{
			Object.Destroy(list[i].go);
		}
		list.Clear();
	}

	/// <summary>
	/// Swap-remove: the last record moves into idx and the tail is dropped, so order is not kept.
	/// For example, removing index 0 from [A,B,C] gives [C,B].
	/// </summary>
	private static void QuickRemove(int idx)
	{
		int count = list.Count;
		if (count > 1)
		{
			list[idx] = list[count - 1];
		}
		list.RemoveAt(count - 1);
	}
}
