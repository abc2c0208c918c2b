// The translation of a term, or the text itself where no term matches (plain titles pass through).
public static class I2LocUtil
{
	public static string Get(string term)
	{
		string translation;
		if (I2.Loc.LocalizationManager.TryGetTranslation(term, out translation))
			return translation;
		return term;
	}
}
