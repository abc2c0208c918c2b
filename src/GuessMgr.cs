/*
 * Keeps one round's state in a shared instance, so SetCategory must come first. NextQuestion and
 * NextQuestionSolo then deal the category's words or solo items in shuffled order, refilling and
 * reshuffling the deck once it runs out. The Record methods count the score.
 */
using System.Collections.Generic;
using UnityEngine;

public class GuessMgr {
	public static readonly GuessMgr Instance = new GuessMgr ();

	private Category category;
	private List<string> words = new List<string> ();
	private List<GuessSoloItem> items = new List<GuessSoloItem> ();
	private int score;

	public void SetCategory (Category c) {
		category = c;
		words.Clear ();
		items.Clear ();
		score = 0;
	}

	public string GetCategoryName () {
		return category.name;
	}

	public string NextQuestion () {
		if (words.Count == 0) {
			words.AddRange (category.words);
			Shuffle (words);
		}
		string w = words [0];
		words.RemoveAt (0);
		return w;
	}

	public GuessSoloItem NextQuestionSolo () {
		if (items.Count == 0) {
			items.AddRange (((CategorySolo)category).items);
			Shuffle (items);
		}
		GuessSoloItem item = items [0];
		items.RemoveAt (0);
		return item;
	}

	public void RecordGuess (string guess, Orientation result) {
		if (result == Orientation.Correct) {
			score++;
		}
	}

	public void RecordGuessSolo (string guess, bool belongsInCategory, bool answeredYes) {
		if (belongsInCategory == answeredYes) {
			score++;
		}
	}

	public int GetScore () {
		return score;
	}

	private static void Shuffle<T> (List<T> list) {
		// This is a Fisher–Yates shuffle: Random.Range with int bounds leaves out the top, so j
		// runs from 0 to i and every order is equally likely.
		for (int i = list.Count - 1; i > 0; i--) {
			int j = Random.Range (0, i + 1);
			T t = list [i];
			list [i] = list [j];
			list [j] = t;
		}
	}
}
