/*
 * A struct holding a term's text, source language, target language codes and result strings.
 */
using UnityEngine;

namespace I2.Loc
{	
	public struct TranslationRequest
	{
		public string Term;    
		public string Text;
		public string LanguageCode;
		public string[] TargetLanguagesCode;
		public string[] Results;
	}
}
