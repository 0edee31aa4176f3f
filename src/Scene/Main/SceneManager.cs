/*
 * Scenes are switched through one shared SceneOperation that holds the target scene, the fade
 * effect, Unity's async load handle, three progress flags and a 30-entry back history. SceneChange
 * and SceneBack start a coroutine that begins loading with activation held back. The coroutine
 * shows interstitial ads tied to the outgoing and incoming scenes, then waits for isChange before
 * activating the new scene. Meanwhile the per-frame Update drives the Fade state machine, which
 * covers the screen, sets isChange once opaque, and waits for isFinish before uncovering. The
 * coroutine and the fade hand control to each other only through these flags.
 */
using UnityEngine;
using System;
using System.Collections;

using ObveZa.Basic;
using ObveZa.MonoBehaviour.Singleton;

using ObveZa.Android.Ad;

namespace ObveZa.Scene.Main
{
	/// <summary>
	/// A single instance owns the load coroutine, the shared operation state and the fade overlay;
	/// every static method goes through Instance and returns null or does nothing when it is
	/// missing.
	/// </summary>
	public class SceneManager : DontDestroySingleton<SceneManager>
	{
		#region Enum

		/// <summary>
		/// Member names are loaded with ToString, and the active level name is parsed back with
		/// Enum.Parse, so each name must match a scene name exactly or Enum.Parse throws.
		/// </summary>
		public enum Scene
		{
			None = 0,
			Main,
			Title,
			EndlessMain,
			EndlessRanking,
		}

		/// <summary>
		/// None means no fade is running; Update stops driving the fade for it unless the fade is
		/// in NormalOut.
		/// </summary>
		public enum Effect
		{
			None = 0,
			FadeIn,
            FadeInOut,
			FadeOut,
		}

		[Serializable]
		public class SceneOperation
		{
			public Scene scene;
			public Effect effect;
			public AsyncOperation asyncOperation;
			public bool isLoad;
			/// <summary>
			/// Set by the fade (once opaque, or at once for FadeOut) or by SceneOpen; it lets the
			/// coroutine activate the loaded scene, and the coroutine clears it afterwards.
			/// </summary>
			public bool isChange;
			/// <summary>
			/// Set by the coroutine once the new scene is active; the fade waits for it in OutWait
			/// before uncovering.
			/// </summary>
			public bool isFinish;
			/// <summary>
			/// Index 0 holds the most recently left scene; entries shift right on each push and
			/// left on each removal, with None marking empty slots.
			/// </summary>
			public Scene[] sceneHistory;

			public SceneOperation()
			{
				this.isLoad = false;
				this.isChange = false;
				this.isFinish = false;
				//履歴は最大30で確保
				this.sceneHistory = new Scene[30];
			}
		}

		/// <summary>
		/// Overlay that covers the screen, with sprite and logo always given the same alpha.
		/// </summary>
		[Serializable]
		public class Fade
		{
			public enum Mode
			{
				Init = 0,
				InWait,
				In,
				OutWait,
				Out,
                NormalOut,
            }
            /// <summary>
            /// Configured fade duration in seconds; it caps the timer and is the divisor for alpha.
            /// </summary>
            public float FadeSpeed;

			public GameObject parent;
			public UISprite sprite;
            public UISprite logo;
            public Mode mode;
			/// <summary>
			/// Running timer that counts up from 0 while covering and down to 0 while uncovering.
			/// </summary>
			public float fadeSpeed;

			public Fade()
			{

			}

			/// <summary>
			/// Advances one step per frame and returns true when the fade is done or cannot run
			/// because parent, sprite or sceneOperation is null; the caller in this class ignores
			/// the result.
			/// </summary>
			public bool Update(SceneOperation sceneOperation)
			{
				if (this.parent == null || this.sprite == null || sceneOperation == null)
				{
					return true;
				}

				switch (this.mode)
				{
					// Init only sets up: FadeIn and FadeInOut start transparent and wait for the
					// load, while FadeOut starts opaque and allows the change at once since the
					// screen is already covered.
					case Mode.Init:
						if (sceneOperation.effect == Effect.FadeIn)
						{
							this.mode = Mode.InWait;
							this.fadeSpeed = 0f;
							this.sprite.alpha = 0f;
                            this.logo.alpha =this.sprite.alpha;
                        }
						else if (sceneOperation.effect == Effect.FadeOut)
						{
							this.mode = Mode.OutWait;
							this.fadeSpeed = this.FadeSpeed;
							sceneOperation.isChange = true;
							this.sprite.alpha = 1f;
                            this.logo.alpha =this.sprite.alpha;
                        }
                        else if (sceneOperation.effect == Effect.FadeInOut)
                        {
                            this.mode = Mode.InWait;
                            this.fadeSpeed = 0f;
                            this.sprite.alpha = 0f;
                            this.logo.alpha = this.sprite.alpha;
                        }

                        this.parent.SetActive(true);
						break;
					// Covering starts only after the coroutine has set isLoad.
					case Mode.InWait:
						if (sceneOperation.isLoad)
						{
							this.mode = Mode.In;
						}
						break;
					case Mode.In:
						this.fadeSpeed += Time.deltaTime;
						// Once elapsed time passes FadeSpeed it is clamped and isChange releases
						// the coroutine; FadeIn then stays covered and clears effect, while
						// FadeInOut moves on to wait for uncovering.
						if (this.FadeSpeed < this.fadeSpeed)
						{
							this.fadeSpeed = this.FadeSpeed;
							sceneOperation.isChange = true;
							if (sceneOperation.effect == Effect.FadeIn)
							{
								this.mode = Mode.Init;
								sceneOperation.effect = Effect.None;
								return true;
							}
                            else if (sceneOperation.effect == Effect.FadeInOut)
                            {
                                this.mode = Mode.OutWait;
                            }
                        }
						// Alpha is elapsed time over duration; with FadeSpeed 0.5 and 0.25 seconds
						// elapsed, alpha is 0.5.
						sprite.alpha = this.fadeSpeed / this.FadeSpeed;
                        this.logo.alpha = this.sprite.alpha;
                        break;
					case Mode.OutWait:
						// Uncovering waits until the coroutine reports the new scene active.
						if (sceneOperation.isFinish)
						{
							this.mode = Mode.Out;
						}
						break;
					case Mode.Out:
						// The timer counts back down; at 0 the overlay is hidden, the machine
						// returns to Init and effect becomes None, so Update stops calling.
						this.fadeSpeed -= Time.deltaTime;
						if (this.fadeSpeed <= 0f)
						{
							this.fadeSpeed = 0f;
							this.sprite.alpha = this.fadeSpeed;
                            this.logo.alpha = this.sprite.alpha;
							this.parent.SetActive(false);
							this.mode = Mode.Init;
							sceneOperation.effect = Effect.None;
							return true;
						}
						this.sprite.alpha = this.fadeSpeed / this.FadeSpeed;
                        this.logo.alpha = this.sprite.alpha;


                        break;
					case Mode.NormalOut:
						// Same countdown as Out, but effect is left alone, since this mode is
						// started by FadeOut outside a scene change.
						this.fadeSpeed -= Time.deltaTime;
						if (this.fadeSpeed <= 0f)
						{
							this.fadeSpeed = 0f;
							this.sprite.alpha = this.fadeSpeed;
                            this.logo.alpha = this.sprite.alpha;
                            this.parent.SetActive(false);
							this.mode = Mode.Init;
							return true;
						}
						this.sprite.alpha = this.fadeSpeed / this.FadeSpeed;
                        this.logo.alpha = this.sprite.alpha;
                        break;
				}

				return false;
            }
		}

		#endregion

		#region Variable

		public SceneOperation sceneOperation;

		public Fade fade;

		#endregion


		#region Update method

		/// <summary>
		/// The fade runs only while an effect is set or a NormalOut is in progress, and not at all
		/// until sceneOperation exists.
		/// </summary>
		private void Update()
		{
			if (this.sceneOperation == null)
			{
				return;
			}

			if (this.sceneOperation.effect == Effect.FadeIn)
			{
				if (this.fade != null)
				{
					this.fade.Update(this.sceneOperation);
				}
			}
			else if (this.sceneOperation.effect == Effect.FadeOut)
			{
				if (this.fade != null)
				{
					this.fade.Update(this.sceneOperation);
				}
			}
            else if (this.sceneOperation.effect == Effect.FadeInOut)
            {
                if (this.fade != null)
                {
                    this.fade.Update(this.sceneOperation);
                }
            }
            else if (this.fade != null && this.fade.mode == Fade.Mode.NormalOut)
            {
                if (this.fade != null)
                {
                    this.fade.Update(this.sceneOperation);
                }
            }
        }

        #endregion
        #region Static method

        //=================================<Scene Function>=================================//
        //シーンを切り替え
        public static SceneOperation SceneChange(Scene scene, Effect effect, Action<SceneOperation> finish, bool isAuto)
		{
			if(SceneManager.Instance == null)
			{
				return null;
			}

			// The effect is set after the coroutine has started, so the fade begins on the next
			// Update; if a load is already running, the coroutine skips its work but the effect is
			// still overwritten.
			SceneOperation sceneOperation = SceneManager.SceneLoad(scene, finish, isAuto);
			if(sceneOperation == null)
			{
				return null;
			}

			sceneOperation.effect = effect;

			return sceneOperation;
		}

        //シーンを一個戻る
        public static SceneOperation SceneBack(Effect effect, bool isAuto)
		{
			if(SceneManager.Instance == null)
			{
				return null;
			}

			if(Collection.IsNullOrEmpty(SceneManager.Instance.sceneOperation.sceneHistory))
			{
				return null;
			}

			// Going back stops at an empty slot or at Main.
			if(SceneManager.Instance.sceneOperation.sceneHistory[0] == Scene.None ||
				SceneManager.Instance.sceneOperation.sceneHistory[0] == Scene.Main)
			{
				return null;
			}

			// Loads the most recent scene; the completion callback removes the history entries
			// this step back leaves behind.
			SceneOperation sceneOperation = SceneManager.SceneLoad (SceneManager.Instance.sceneOperation.sceneHistory [0], SceneHistoryRemoveCurrent, isAuto);
			if(sceneOperation == null)
			{
				return null;
			}

			sceneOperation.effect = effect;

			return sceneOperation;
		}

		//戻る前のシーンを履歴から削除
		public static void SceneHistoryRemoveCurrent(SceneOperation sceneOperation)
		{
			// Example: with history [Title, Main] while in EndlessMain, Title is loaded; on
			// completion the coroutine pushes EndlessMain, giving [EndlessMain, Title, Main], and
			// the two removals leave [Main].
			SceneManager.SceneHistoryRemoveFirst ();
			SceneManager.SceneHistoryRemoveFirst ();
		}

		//シーンを履歴に
		public static void SceneHistoryRegistration(Scene scene)
		{
			// A push that would repeat the scene already at index 0 is skipped, so neighbouring
			// entries never match.
			if(SceneManager.Instance == null ||
				SceneManager.Instance.sceneOperation == null ||
				SceneManager.Instance.sceneOperation.sceneHistory[0] == scene)
			{
				return;
			}

			// Shifts every entry one slot right; when full, the oldest entry at index 29 is
			// dropped.
			for(int i = SceneManager.Instance.sceneOperation.sceneHistory.Length - 1; i >= 1; i--)
			{
				SceneManager.Instance.sceneOperation.sceneHistory[i] = SceneManager.Instance.sceneOperation.sceneHistory[i - 1];
			}

			SceneManager.Instance.sceneOperation.sceneHistory[0] = scene;
		}

		//履歴の先頭を削除
		public static void SceneHistoryRemoveFirst()
		{
			if(SceneManager.Instance == null ||
				SceneManager.Instance.sceneOperation == null ||
				Collection.IsNullOrEmpty(SceneManager.Instance.sceneOperation.sceneHistory))
			{
				return;
			}

			for(int index = 1; index < SceneManager.Instance.sceneOperation.sceneHistory.Length; index++)
			{
				SceneManager.Instance.sceneOperation.sceneHistory[index - 1] = SceneManager.Instance.sceneOperation.sceneHistory[index];
			}

			// The slot vacated at the end by the left shift becomes None.
			SceneManager.Instance.sceneOperation.sceneHistory[SceneManager.Instance.sceneOperation.sceneHistory.Length - 1] = Scene.None;
		}

		//切り替えて良し
		public static void SceneOpen()
		{
			if(SceneManager.Instance == null)
			{
				return;
			}

			if(SceneManager.Instance.sceneOperation == null)
			{
				return;
			}

			// Lets a load started with isAuto false activate its scene without waiting for the
			// fade.
			SceneManager.Instance.sceneOperation.isChange = true;
		}

		//=================================<Load Function>=================================//
		//シーンを読み込む
		private static SceneOperation SceneLoad(Scene scene, Action<SceneOperation> finish, bool isAuto)
		{
			if(SceneManager.Instance == null)
			{
				return null;
			}

			if(SceneManager.Instance.sceneOperation == null)
			{
				SceneManager.Instance.sceneOperation = new SceneOperation();
			}

			// The coroutine runs on the instance, and the shared sceneOperation is returned, so
			// every caller gets the same object.
			SceneManager.Instance.StartCoroutine(SceneManager.SceneLoadThread(scene, finish, isAuto));

			return SceneManager.Instance.sceneOperation;
		}

        //非同期で読み込む
        public static IEnumerator SceneLoadThread(Scene scene, Action<SceneOperation> finish, bool isAuto)
		{
			if(SceneManager.Instance.sceneOperation == null)
			{
				SceneManager.Instance.sceneOperation = new SceneOperation();
			}

			// While isLoad is true a second call does nothing, so loads never overlap.
			if(SceneManager.Instance != null &&
				SceneManager.Instance.sceneOperation != null &&
				SceneManager.Instance.sceneOperation.isLoad == false)
			{
				Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.DontShow);
				Handheld.StartActivityIndicator();
				
				SceneManager.Instance.sceneOperation.isLoad = true;
				SceneManager.Instance.sceneOperation.isFinish = false;
				// With allowSceneActivation false, Unity loads in the background but holds
				// activation until it is set true below.
				SceneManager.Instance.sceneOperation.asyncOperation = Application.LoadLevelAsync(scene.ToString());
				SceneManager.Instance.sceneOperation.asyncOperation.allowSceneActivation = false;
				// Called while the old scene is still the loaded level.
				SoundManager.SceneEndBGM ((Scene)Enum.Parse (typeof(Scene), Application.loadedLevelName));
				ObveZa.Android.Ad.DatabaseServerManager.SceneCreateAndroidLeadDialogOpen (Application.loadedLevel, Application.loadedLevelName);

				//シーンが消えるときのインタースティシャルを事前に作っていたら
				bool sync = false;
				// For the scene being left: when the ad was not auto-created and a create call
				// succeeds, the coroutine waits while the ad mode is None or Create, then shows
				// the ad only if one was received.
				if(ObveZa.Android.Ad.DatabaseServerManager.SceneDestroyInterstitialAdAutoCreate(Application.loadedLevel, Application.loadedLevelName) == false &&
					ObveZa.Android.Ad.DatabaseServerManager.SceneDestroyInterstitialAdCreate(Application.loadedLevel, Application.loadedLevelName))
				{
					sync = true;
					while(InterstitialAdManager.mode == InterstitialAdManager.Mode.None || InterstitialAdManager.mode == InterstitialAdManager.Mode.Create)
					{
						yield return null;
					}
					if(InterstitialAdManager.mode == InterstitialAdManager.Mode.ReceiveAd)
					{
						InterstitialAdManager.Show();
					}
				}

				//シーンが作られるときのインタースティシャルを事前に作っていたら
				if(Android.Ad.DatabaseServerManager.SceneCreateInterstitialAdAutoCreate((int)scene, scene.ToString()) == false &&
					Android.Ad.DatabaseServerManager.SceneCreateInterstitialAdCreate((int)scene, scene.ToString()))
				{
					// Same check for the scene being entered, keyed by the enum's numeric value
					// and name.
					sync = true;
					while(InterstitialAdManager.mode == InterstitialAdManager.Mode.None || InterstitialAdManager.mode == InterstitialAdManager.Mode.Create)
					{
						yield return null;
					}
					if(InterstitialAdManager.mode == InterstitialAdManager.Mode.ReceiveAd)
					{
						InterstitialAdManager.Show();
					}
				}

				//同期してインタースティシャルを作っていたら
				if(sync && InterstitialAdManager.mode == InterstitialAdManager.Mode.Show)
				{
					// If an ad created here is showing, activation stays held until the ad is
					// dismissed, after which the mode is reset to None.
					while(InterstitialAdManager.mode != InterstitialAdManager.Mode.DismissScreen)
					{
						yield return null;
                    }

                    InterstitialAdManager.mode = InterstitialAdManager.Mode.None;
                }

                // With isAuto false, activation waits for isChange from the fade or SceneOpen.
                while (SceneManager.Instance.sceneOperation.isChange == false && isAuto == false)
				{
					yield return null;
				}
				
				SceneManager.Instance.sceneOperation.asyncOperation.allowSceneActivation = true;
				
				while (SceneManager.Instance.sceneOperation.asyncOperation.isDone == false)
				{
					yield return null;
				}
				
				// Resetting these flags lets a new load start and lets the fade's OutWait proceed.
				SceneManager.Instance.sceneOperation.isLoad = false;
				SceneManager.Instance.sceneOperation.isChange = false;
				SceneManager.Instance.sceneOperation.isFinish = true;

				// History gets the previous scene only when the scene actually changes; a scene
				// still at its default None is pushed as None, which SceneBack treats as the end
				// of history.
				if(SceneManager.Instance.sceneOperation.scene != scene)
				{
					SceneHistoryRegistration(SceneManager.Instance.sceneOperation.scene);
					SceneManager.Instance.sceneOperation.scene = scene;
				}

				if(finish != null)
				{
					// finish runs after the history update, which SceneHistoryRemoveCurrent relies
					// on.
					finish(SceneManager.Instance.sceneOperation);
				}
				SoundManager.SceneStartBGM (scene);
				Handheld.StopActivityIndicator();
			}
		}

		//フェードアウト
		public static void FadeOut()
		{
			if (SceneManager.Instance == null || SceneManager.Instance.fade == null)
			{
				return;
			}
            
			// Starts uncovering with a full timer; Update drives it only once sceneOperation
			// exists.
			SceneManager.Instance.fade.mode = Fade.Mode.NormalOut;
			SceneManager.Instance.fade.fadeSpeed = SceneManager.Instance.fade.FadeSpeed;
		}
		#endregion
	}
}
