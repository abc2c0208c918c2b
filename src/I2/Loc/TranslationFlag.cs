/*
 * Byte-sized flags; All is 0xFF, so it includes both the Normal bit and the Touch bit.
 */
using UnityEngine;

namespace I2.Loc
{
    public enum TranslationFlag : byte { AutoTranslated_Normal = 0x01, AutoTranslated_Touch = 0x02, AutoTranslated_All = 0xFF }
}
