/*
 * Language data flags are distinct bits (1, 2, 4); the spreadsheet update modes are four choices
 * with None first.
 */
using UnityEngine;

namespace I2.Loc
{
	public enum eLanguageDataFlags { DISABLED=0x01, KEEP_LOADED=0x02, NOT_LOADED=0x04 }
	public enum eSpreadsheetUpdateMode { None, Replace, Merge, AddNewTerms }
}
