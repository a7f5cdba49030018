/*
 * Pairs display text with an int value or a string key; each constructor sets one and leaves the
 * other at its default.
 */
namespace midevel
{
	public class DataDisplayValue
	{
		public int intValue { get; set; }

		public string strDisplay { get; set; }

		public string strKey { get; set; }

		public DataDisplayValue(int value, string display)
		{
			this.intValue = value;
			this.strDisplay = display;
		}

		public DataDisplayValue(string value, string display)
		{
			this.strKey = value;
			this.strDisplay = display;
		}
	}
}
