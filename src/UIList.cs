/*
 * List that spawns one prefab row per unique entry id under itself, lays the rows out from the
 * top, and resizes its content to fit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIList : MonoBehaviour
{
	public class Entry
	{
		internal int id;

		internal UIListEntry listObject;
	}

	public UIListEntry ListPrefab;

	protected Dictionary<int, Entry> _list;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void AddEntry(Entry entry)
	{
		if (_list == null)
		{
			_list = new Dictionary<int, Entry>();
		}
		// Duplicate ids are ignored, so re-adding a known entry creates no second row.
		if (_list.ContainsKey(entry.id))
		{
			return;
		}
		entry.listObject = UnityEngine.Object.Instantiate(ListPrefab, transform);
		entry.listObject.entry = entry;
		_list.Add(entry.id, entry);
		RefreshList();
	}

	public void Clear()
	{
		if (_list == null)
		{
			_list = new Dictionary<int, Entry>();
		}
		foreach (Entry entry in _list.Values)
		{
			UnityEngine.Object.Destroy(entry.listObject.gameObject);
		}
		_list.Clear();
		RefreshList();
	}

	protected void RefreshList()
	{
		int row = 0;
		foreach (Entry entry in _list.Values)
		{
			RectTransform rect = entry.listObject.GetComponent<RectTransform>();
			rect.offsetMin = new Vector2(10f, 0f);
			rect.offsetMax = new Vector2(10f, 100f);
			// Rows are 100 high and 110 apart, starting 10 below the top, so row 2 sits at -230;
			// order follows dictionary enumeration.
			rect.anchoredPosition = Vector3.up * (-10f + row * -110f);
			rect.anchorMin = new Vector2(0.02f, 1f);
			rect.anchorMax = new Vector2(0.98f, 1f);
			row++;
		}
		// Height grows by 110 per entry and is zero when empty.
		transform.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, _list.Count * 110);
	}
}
