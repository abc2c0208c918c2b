/*
 * Tag values run from 1 to 7, so a zero byte matches no member.
 */
namespace I2.Loc.SimpleJSON
{
	/*
	 * enum for the type tag used in binary JSON
	 */
	public enum JSONBinaryTag
	{
		Array       = 1,
		Class       = 2,
		Value       = 3,
		IntValue    = 4,
		DoubleValue = 5,
		BoolValue   = 6,
		FloatValue  = 7,
	}
}
