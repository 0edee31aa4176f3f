using UnityEngine;

namespace ObveZa.Scene.Main
{
	/// <summary>
	/// プレイヤーのセーブデータ。
	/// </summary>
	[System.Serializable]
	public class UserData
	{
		/// <summary>
		/// 国コード。
		/// </summary>
		public string countryCode = "";
	}

	/// <summary>
	/// セーブデータの保存と読み込み(PlayerPrefsにJsonで)。
	/// </summary>
	public static class SaveAndLoad
	{
		private const string Key = "UserData";

		/// <summary>
		/// セーブデータの読み込み。無ければ新しいデータ。
		/// </summary>
		public static UserData GetUserData()
		{
			return JsonUtility.FromJson<UserData>(PlayerPrefs.GetString(Key, "{}"));
		}

		/// <summary>
		/// セーブデータの保存。
		/// </summary>
		public static void SaveUserData(UserData userData)
		{
			PlayerPrefs.SetString(Key, JsonUtility.ToJson(userData));
		}
	}
}
