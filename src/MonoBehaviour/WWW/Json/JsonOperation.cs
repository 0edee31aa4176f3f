/*
 * Sends a form through WWW and reports the outcome through one of two callbacks. Start runs Send
 * as a coroutine on the JsonManager singleton, which checks isDone once per frame, then calls
 * failure if error is non-empty and success otherwise. GetJson parses the response text, so it is
 * meaningful only after success, and before Start www is still null.
 */
using System.Collections;
using UnityEngine;
using ObveZa.MonoBehaviour.Singleton;

namespace ObveZa.MonoBehaviour.WWW.Json
{
	/// <summary>
	/// Jsonパケット送受信。
	/// </summary>
	public class JsonOperation
	{
		private string url;

		private WWWForm form;

		private System.Action success;

		private System.Action failure;

		private UnityEngine.WWW www;

		public JsonOperation(string url, WWWForm form, System.Action success, System.Action failure)
		{
			this.url = url;
			this.form = form;
			this.success = success;
			this.failure = failure;
		}

		/// <summary>
		/// 送信開始。
		/// </summary>
		public void Start()
		{
			// The coroutine runs on the JsonManager object, which survives scene loads, so a
			// request keeps going through a scene change.
			DontDestroySingleton<JsonManager>.Instance.StartCoroutine(Send());
		}

		private IEnumerator Send()
		{
			www = new UnityEngine.WWW(url, form);
			while (www.isDone == false)
			{
				yield return null;
			}

			if (string.IsNullOrEmpty(www.error) == false)
			{
				Debug.Log("AAAAA : " + www.error);
				// Either callback may be null; the outcome is then ignored.
				if (failure != null)
				{
					failure();
				}
			}
			else if (success != null)
			{
				success();
			}
		}

		/// <summary>
		/// 受信したJsonの取得。
		/// </summary>
		public T GetJson<T>()
		{
			return JsonUtility.FromJson<T>(www.text);
		}
	}
}
