// Example: plays the engine's and the Main scene's part, then makes the calls that other game scripts make.
// dotnet run --project example -- URL DEVICE_ID COUNTRY STEP...   (STEP: Scene[:Effect], back[:Effect] or fadeout)
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using ObveZa.Android.Ad;
using ObveZa.Android.LifeCycle;
using ObveZa.MonoBehaviour.WWW;
using ObveZa.Scene.Main;

/// <summary>
/// The Main scene's objects with their Inspector values.
/// </summary>
public static class MainScene
{
	/// <summary>
	/// One frame of game time at 30 frames a second; RunUntil's 1800-frame limit at this step is
	/// the minute its summary names (1800 × 1/30 s = 60 s).
	/// </summary>
	public const float FrameTime = 1f / 30f;

	/// <summary>
	/// A fresh engine with the scene list in build order, Main open, COUNTRY saved, and the Main scene's objects.
	/// </summary>
	public static void Open(string url, string country)
	{
		// The names follow the Scene enum's declaration order, so entry i matches (int) of the
		// same scene; the BGM array built below relies on that, because SoundManager indexes it by
		// (int)scene.
		string[] scenes = Enum.GetNames(typeof(SceneManager.Scene));
		Engine.Reset(scenes, "Main");
		// The country is saved before any manager is created, so UserDataManager.GetCountry
		// already returns it on the first frame.
		SaveAndLoad.SaveUserData(new UserData { countryCode = country });

		SceneManager sceneManager = new GameObject("SceneManager").AddComponent<SceneManager>();
		GameObject fade = new GameObject("Fade");
		UnityEngine.Object.DontDestroyOnLoad(fade); // under SceneManager's object in the scene
		fade.SetActive(false);
		sceneManager.sceneOperation = new SceneManager.SceneOperation { scene = SceneManager.Scene.Main };
		UISprite sprite = fade.AddComponent<UISprite>();
		UISprite logo = fade.AddComponent<UISprite>();
		// Both sprites start fully transparent, so a peak alpha above zero in Run shows that a
		// fade really ran.
		sprite.alpha = logo.alpha = 0f;
		sceneManager.fade = new SceneManager.Fade { parent = fade, sprite = sprite, logo = logo, FadeSpeed = 0.5f };

		SoundManager soundManager = new GameObject("SoundManager").AddComponent<SoundManager>();
		soundManager.audioSource = soundManager.gameObject.AddComponent<AudioSource>();
		// Each scene gets a one-sample clip named after it plus "BGM", so Print can tell from the
		// clip name whose music is playing.
		soundManager.sceneBGM = scenes.Select(scene => AudioClip.Create(scene + "BGM", 1, 1, 44100, false)).ToArray();

		new GameObject("JsonManager").AddComponent<JsonManager>();
		DatabaseServerManager databaseServerManager = new GameObject("DatabaseServerManager").AddComponent<DatabaseServerManager>();
		databaseServerManager.url = url;
		databaseServerManager.fullUrl = url;
		databaseServerManager.androidLeadDialog = databaseServerManager.gameObject.AddComponent<AndroidLeadDialog>();
		// A non-empty class name lets AndroidLeadDialog.Show reach the Java call instead of
		// returning false.
		databaseServerManager.androidLeadDialog.className = "com.obveza.lifecycle.LeadDialog";

		InterstitialAdManager interstitialAdManager = new GameObject("InterstitialAdManager").AddComponent<InterstitialAdManager>();
		interstitialAdManager.id = "ca-app-pub-interstitial";
		interstitialAdManager.autoShow = true;
		interstitialAdManager.className = "com.obveza.ad.InterstitialAd";
	}

	/// <summary>
	/// Runs frames until done, at most a minute of game time; false if it was not done.
	/// </summary>
	public static bool RunUntil(Func<bool> done)
	{
		// Checks come before each frame, so a condition that is already true costs no frames.
		for (int frame = 0; frame < 1800; frame++)
		{
			if (done())
			{
				return true;
			}
			Engine.Frame(FrameTime);
		}
		// One last check after frame 1800, so a condition met on the final frame still counts as
		// done.
		return done();
	}
}

public static class Program
{
	public static void Main(string[] args)
	{
		// URL, DEVICE_ID and COUNTRY are required; the steps are optional.
		if (args.Length < 3)
		{
			Console.WriteLine("usage: dotnet run --project example -- URL DEVICE_ID COUNTRY STEP...");
			return;
		}
		MainScene.Open(args[0], args[2]);
		Engine.Frame(MainScene.FrameTime);

		// A null result means no request was started; otherwise the wait below sleeps 5 ms on each
		// check, so it spans at least about 9 s of wall time (1800 × 5 ms) before reporting that
		// nothing loaded.
		if (DatabaseServerManager.LoadAdStatusStart(args[1], args[2]) == null)
		{
			Console.WriteLine("ad settings: refused by LoadAdStatusStart");
		}
		else if (MainScene.RunUntil(() => { Thread.Sleep(5); return DatabaseServerManager.Instance.receiver != null; }) == false)
		{
			Console.WriteLine("ad settings: not loaded");
		}
		else
		{
			// Each received ad is printed as JSON beside whether JudgeAdView returns something for
			// its id.
			foreach (DatabaseServerManager.Receiver.AdStatus ad in DatabaseServerManager.Instance.adList)
			{
				Console.WriteLine("ad " + JsonUtility.ToJson(ad) + " -> JudgeAdView(" + ad.id + "): " + (DatabaseServerManager.JudgeAdView(ad.id) != null ? "view" : "no view"));
			}
		}

		// Steps start at the fourth argument and run in the order given, each against the state
		// the previous one left.
		foreach (string step in args.Skip(3))
		{
			Console.WriteLine("== " + step);
			Run(step);
			Print();
		}
	}

	static void Run(string step)
	{
		string[] parts = step.Split(':');
		// "X:E" splits into scene X and effect E, and a step without a colon uses Effect.None;
		// Enum.Parse throws on a name the enum does not have.
		SceneManager.Effect effect = parts.Length > 1 ? Enum.Parse<SceneManager.Effect>(parts[1]) : SceneManager.Effect.None;
		SceneManager.Fade fade = SceneManager.Instance.fade;
		// A snapshot of the interstitial mode, so that only changes are printed.
		InterstitialAdManager.Mode mode = InterstitialAdManager.mode;
		float peak = 0f;
		Func<bool> done = () =>
		{
			// Every check records the highest fade alpha seen, which Run prints once the step
			// ends.
			peak = Math.Max(peak, fade.sprite.alpha);
			if (InterstitialAdManager.mode != mode)
			{
				mode = InterstitialAdManager.mode;
				Console.WriteLine("interstitial mode: " + mode);
			}
			// The step counts as done only when the scene operation reports it has finished and
			// the fade is idle, in either Init or InWait.
			return SceneManager.Instance.sceneOperation.isFinish && (fade.mode == SceneManager.Fade.Mode.Init || fade.mode == SceneManager.Fade.Mode.InWait);
		};

		if (parts[0] == "fadeout")
		{
			SceneManager.FadeOut();
			// Fading out also requires the fade to be back in Init; InWait alone is not enough
			// here.
			MainScene.RunUntil(() => done() && fade.mode == SceneManager.Fade.Mode.Init);
		}
		else
		{
			Change(parts[0], effect, done);
		}
		Console.WriteLine("fade: peak alpha " + peak.ToString("0.00"));
	}

	static void Change(string scene, SceneManager.Effect effect, Func<bool> done)
	{
		// "back" goes through SceneBack; any other word is parsed as a scene, and its callback
		// prints the scene it finished on.
		SceneManager.SceneOperation operation = scene == "back"
			? SceneManager.SceneBack(effect, false)
			: SceneManager.SceneChange(Enum.Parse<SceneManager.Scene>(scene), effect, finished => Console.WriteLine("finish: " + finished.scene), false);
		// A null operation means the change was refused, so there is nothing to wait for.
		if (operation == null)
		{
			Console.WriteLine("refused");
			return;
		}
		if (effect == SceneManager.Effect.None)
		{
			SceneManager.SceneOpen();
		}
		MainScene.RunUntil(done);
	}

	static void Print()
	{
		SceneManager.Fade fade = SceneManager.Instance.fade;
		AudioSource bgm = SoundManager.Instance.audioSource;
		// Empty history slots (Scene.None) are left out, and the BGM shows the clip name only
		// while it is playing.
		Console.WriteLine("scene: " + Application.loadedLevelName +
			" | history: [" + string.Join(", ", SceneManager.Instance.sceneOperation.sceneHistory.Where(scene => scene != SceneManager.Scene.None)) + "]" +
			" | BGM: " + (bgm.isPlaying ? bgm.clip.name : "none") +
			" | fade: alpha " + fade.sprite.alpha.ToString("0.00") + ", logo " + fade.logo.alpha.ToString("0.00") + ", parent active " + fade.parent.activeSelf +
			" | interstitial: " + InterstitialAdManager.mode);
	}
}
