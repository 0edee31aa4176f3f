/*
 * Shows the native lead dialog by calling the static Show method of the configured Java class with
 * the message; the result is false when no class name is set.
 */
using ObveZa.MonoBehaviour.Singleton;

namespace ObveZa.Android.LifeCycle
{
	/// <summary>
	/// リードダイアログ(ネイティブ)。
	/// </summary>
	public class AndroidLeadDialog : DontDestroyAndroidSingleton<AndroidLeadDialog>
	{
		/// <summary>
		/// リードダイアログを表示。
		/// </summary>
		public bool Show(string message)
		{
			return CallStaticAction("Show", message);
		}
	}
}
