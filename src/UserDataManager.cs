using ObveZa.Scene.Main;

namespace ObveZa
{
	/// <summary>
	/// プレイヤーのデータ。
	/// </summary>
	public static class UserDataManager
	{
		/// <summary>
		/// 保存されている国コード。
		/// </summary>
		public static string GetCountry()
		{
			return SaveAndLoad.GetUserData().countryCode;
		}
	}
}
