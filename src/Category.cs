/*
 * Serializable data for a category. Party rounds use its word list, and solo rounds use its items,
 * each a text to show and whether it belongs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Category {
	public string name;
	public Sprite icon;
	public bool isFeatured;
	public bool isUnlocked;
	public int price;
	public List<string> words = new List<string> ();
}

[Serializable]
public class CategorySolo : Category {
	public List<GuessSoloItem> items = new List<GuessSoloItem> ();
}

[Serializable]
public class GuessSoloItem {
	public string guess;
	public bool belongsInCategory;
}
