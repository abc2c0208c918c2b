/*
 * Lists the party and solo categories shipped in an asset loaded from Resources under
 * CategoriesConfig, each list with a flag to turn it on. The static remote lists are shared by all
 * code and do not depend on any asset instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class CategoriesConfig : ScriptableObject {
	public bool enableLocalCategories = true;
	public List<Category> categories = new List<Category> ();

	public bool enableLocalCategoriesSolo = true;
	public List<CategorySolo> categoriesSolo = new List<CategorySolo> ();

	public static List<Category> remoteCategories = new List<Category> ();
	public static List<CategorySolo> remoteCategoriesSolo = new List<CategorySolo> ();

	private static CategoriesConfig instance;

	public static CategoriesConfig Instance {
		get {
			if (instance == null) {
				instance = Resources.Load<CategoriesConfig> ("CategoriesConfig");
			}
			return instance;
		}
	}
}
