namespace ObveZa.Basic
{
	/// <summary>
	/// 配列の補助。
	/// </summary>
	public static class Collection
	{
		/// <summary>
		/// 配列がnullか空ならtrue。
		/// </summary>
		public static bool IsNullOrEmpty<T>(T[] array)
		{
			return array == null || array.Length == 0;
		}
	}
}
