/*
 * Translation tag choices for input device and plural form; each defaults to Any.
 */
namespace I2.Loc
{
    public enum eTransTag_Input		{ Any, PC, Touch}
    public enum eTransTag_Plural	{ Any, Zero, One, Many }
}
