/*
 * Builds a JsonOperation from a URL, two callbacks and a flat list of alternating keys and values.
 * It returns null when no JsonManager exists, because the operation's coroutine needs that
 * instance to run.
 */
using UnityEngine;
using ObveZa.MonoBehaviour.Singleton;
using ObveZa.MonoBehaviour.WWW.Json;

namespace ObveZa.MonoBehaviour.WWW
{
	/// <summary>
	/// Jsonパケット送受信管理。
	/// </summary>
	public class JsonManager : DontDestroySingleton<JsonManager>
	{
		/// <summary>
		/// urlへフォーム(キーと値の組)を送るJsonパケット送受信を作成。
		/// </summary>
		public static JsonOperation Create(string url, System.Action success, System.Action failure, params string[] keysAndValues)
		{
			if (DontDestroySingleton<JsonManager>.Instance == null)
			{
				return null;
			}

			WWWForm form = new WWWForm();
			// Pairs are read two at a time, and an odd trailing key has no value and is dropped;
			// for example, ("id", "7", "lang") adds only id=7.
			for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
			{
				form.AddField(keysAndValues[i], keysAndValues[i + 1]);
			}

			return new JsonOperation(url, form, success, failure);
		}
	}
}
