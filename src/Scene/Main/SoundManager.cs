/*
 * Plays one clip per scene on a single AudioSource. SceneStartBGM picks the clip by using the
 * scene's enum value as an index into sceneBGM, and SceneEndBGM stops whatever is playing. Both
 * return quietly when the singleton or its source is missing.
 */
using UnityEngine;
using ObveZa.MonoBehaviour.Singleton;

namespace ObveZa.Scene.Main
{
	/// <summary>
	/// シーンごとのBGM。
	/// </summary>
	public class SoundManager : DontDestroySingleton<SoundManager>
	{
		/// <summary>
		/// BGMを鳴らすオーディオソース。
		/// </summary>
		public AudioSource audioSource;

		/// <summary>
		/// シーンごとのBGM(添字はSceneManager.Scene)。無ければ無音。
		/// </summary>
		public AudioClip[] sceneBGM;

		/// <summary>
		/// 抜けるシーンのBGMを止める。
		/// </summary>
		public static void SceneEndBGM(SceneManager.Scene scene)
		{
			if (DontDestroySingleton<SoundManager>.Instance == null || Instance.audioSource == null)
			{
				return;
			}

			Instance.audioSource.Stop();
		}

		/// <summary>
		/// 新しいシーンのBGMを鳴らす。
		/// </summary>
		public static void SceneStartBGM(SceneManager.Scene scene)
		{
			// A scene past the end of the array, such as value 5 with five clips, leaves the
			// current clip and playback untouched.
			if (DontDestroySingleton<SoundManager>.Instance == null || Instance.audioSource == null ||
				Instance.sceneBGM == null || (int)scene >= Instance.sceneBGM.Length)
			{
				return;
			}

			// The clip is swapped before Play, so Play starts the new scene's music from the
			// beginning.
			Instance.audioSource.clip = Instance.sceneBGM[(int)scene];
			Instance.audioSource.Play();
		}
	}
}
