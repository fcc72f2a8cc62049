namespace HardwareSpace
{
	public static class CCEasyHelpers
	{
		/// <summary>
		/// Festkommazahl mit decimals Nachkommastellen -> decimal
		/// </summary>
		public static decimal Int32ToDecimal(int value, int decimals)
		{
			return value / (decimal)Get100Pr(decimals);
		}

		/// <summary>
		/// 10 hoch decimals
		/// </summary>
		public static int Get100Pr(int decimals)
		{
			int result = 1;
			while (decimals-- > 0)
				result *= 10;
			return result;
		}
	}
}
