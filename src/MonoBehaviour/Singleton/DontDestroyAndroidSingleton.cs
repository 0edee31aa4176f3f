/*
 * Adds a Java class name to the persistent singleton and calls static methods on that class
 * through AndroidJavaClass; it returns false, without calling anything, when no name is set.
 */
using UnityEngine;

namespace ObveZa.MonoBehaviour.Singleton
{
	/// <summary>
	/// Javaクラスを呼ぶ、シーンを跨いで残るコンポーネント。
	/// </summary>
	public class DontDestroyAndroidSingleton<T> : DontDestroySingleton<T> where T : DontDestroyAndroidSingleton<T>
	{
		/// <summary>
		/// Javaクラス名。
		/// </summary>
		[SerializeField]
		public string className;

		/// <summary>
		/// Javaクラスの静的メソッドを呼ぶ。クラス名が無ければfalse。
		/// </summary>
		public bool CallStaticAction(string method, params object[] args)
		{
			if (string.IsNullOrEmpty(className))
			{
				return false;
			}

			// A new AndroidJavaClass is made on each call, and true only means that the call was
			// made.
			new AndroidJavaClass(className).CallStatic(method, args);
			return true;
		}
	}
}
