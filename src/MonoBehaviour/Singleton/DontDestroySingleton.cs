/*
 * Gives each derived component type a static Instance, set in Awake, and keeps its GameObject
 * across scene loads; a later instance's Awake replaces Instance.
 */
namespace ObveZa.MonoBehaviour.Singleton
{
	/// <summary>
	/// シーンを跨いで残る、型ごとに一つのコンポーネント。
	/// </summary>
	public class DontDestroySingleton<T> : UnityEngine.MonoBehaviour where T : DontDestroySingleton<T>
	{
		/// <summary>
		/// 生きているインスタンス。無ければnull。
		/// </summary>
		public static T Instance { get; private set; }

		protected void Awake()
		{
			Instance = this as T;
			DontDestroyOnLoad(gameObject);
		}
	}
}
