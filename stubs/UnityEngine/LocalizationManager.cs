// Stand-in for I2 Localization's LocalizationManager (a Unity asset no package registry serves):
// the English text of each term, read once from the text asset I2Terms (src/Resources/I2Terms.txt,
// one `Term=English text` a line).
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static Dictionary<string, string> terms;

		public static bool TryGetTranslation(string term, out string translation)
		{
			if (terms == null)
			{
				terms = new Dictionary<string, string>();
				foreach (string line in Resources.Load<TextAsset>("I2Terms").text.Split('\n'))
				{
					int i = line.IndexOf('=');
					if (i > 0)
						terms[line.Substring(0, i)] = line.Substring(i + 1).TrimEnd('\r');
				}
			}
			translation = null;
			return term != null && terms.TryGetValue(term, out translation);
		}

		public static string GetTranslation(string term)
		{
			string translation;
			TryGetTranslation(term, out translation);
			return translation;
		}
	}
}
