/*
 * Keeps a persistent singleton that fetches a list of ad-placement entries from a server and uses
 * it to decide, scene by scene, whether to create or show an interstitial ad or open a lead
 * dialog. LoadAdStatusStart stores the device ID and country code and starts a JSON request. When
 * it succeeds, LoadAdStatusSuccess parses the reply into receiver and adList, then runs the
 * lead-dialog and auto-interstitial checks for the current scene. The static Scene* methods and
 * JudgeAdView all read that shared adList. An entry matches a scene by build index (state01) or
 * scene name (string01), and a roll against its percentage decides whether it fires. Until a
 * successful load fills adList, every check returns false or null.
 */
using UnityEngine;
using ObveZa.Basic;
using ObveZa.MonoBehaviour.Singleton;
using ObveZa.Android.LifeCycle;
using ObveZa.Scene.Main;
using MiniJSON;
using ObveZa.MonoBehaviour.WWW;
using ObveZa.MonoBehaviour.WWW.Json;

namespace ObveZa.Android.Ad
{
	/// <summary>
	/// Survives scene changes as a DontDestroySingleton, so adList and the recorded scene fields
	/// persist across levels; the static methods reach it through Instance and do nothing when it
	/// does not exist.
	/// </summary>
	[ExecuteInEditMode()]
	public class DatabaseServerManager : DontDestroySingleton<DatabaseServerManager>
	{
		//----------------------------------------------------
		// メンバ変数
		//----------------------------------------------------

		/// <summary>
		/// サーバーのURL。
		/// </summary>
		public string url;

		/// <summary>
		/// サーバーのフルURL。
		/// </summary>
		public string fullUrl;

		/// <summary>
		/// サーバーのデバイスID。
		/// </summary>
		public string deviceId;

		/// <summary>
		/// サーバーの国コード。
		/// </summary>
		public string countryCode;

		/// <summary>
		/// Jsonパケット送受信管理。
		/// </summary>
		public JsonOperation jsonOperation;

		/// <summary>
		/// ロードしたレベル名。
		/// </summary>
		public string loadedLevelName;

		/// <summary>
		/// ロードしたレベル。
		/// </summary>
		public int loadedLevel;

		/// <summary>
		/// リストデータ。
		/// </summary>
		public Receiver receiver;

		/// <summary>
		/// リストデータ。
		/// </summary>
		public Receiver.AdStatus[] adList;

		/// <summary>
		/// リードダイアログ。
		/// </summary>
		public AndroidLeadDialog androidLeadDialog;

		private string oldUrl;
		
		private string oldFullUrl;

		//----------------------------------------------------
		// メソッド
		//----------------------------------------------------

		/// <summary>
		/// FullURLの取得。
		/// </summary>
		public string GetFullUrl()
		{
			// LoadAdStatus sends its request to this value, not to url, so fullUrl must hold the
			// complete endpoint.
			return fullUrl;
		}

		// Use this for initialization
		void Start()
		{
			// Records the scene this object started in; OnLevelWasLoaded keeps these two fields
			// current afterwards.
			loadedLevelName = Application.loadedLevelName;
			loadedLevel = Application.loadedLevel;
			
			if (string.IsNullOrEmpty(url) == true)
			{
				// Only logs here; the missing URL is enforced later, when LoadAdStatus returns
				// null.
				Debug.Log("AAAAA : urlが未設定です。");
			}
		}
		
		// Update is called once per frame
		void Update()
		{
			
		}

		//----------------------------------------------------
		// 静的メソッド
		//----------------------------------------------------

		/// <summary>
		/// 保存されているリストの取得。
		/// </summary>
		public static JsonOperation LoadAdStatusStart(string deviceId, string countryCode)
		{
			// Without the singleton there is nowhere to store the IDs or the result, so null is
			// returned before anything else runs.
			if (DontDestroySingleton<DatabaseServerManager>.Instance == null)
			{
				Debug.Log("AAAAA : DatabaseServerManagerが生成されていません。");
				return null;
			}

			// Stored on the instance so that the shorter LoadAdStatus overloads, which take no
			// IDs, can reuse them.
			Instance.deviceId = deviceId;
			Instance.countryCode = countryCode;
			// Registers this instance's LoadAdStatusSuccess as the success callback and no failure
			// callback. Null comes back when url or deviceId is empty.
			Instance.jsonOperation = LoadAdStatus(Instance.LoadAdStatusSuccess, null, deviceId, countryCode);
			if (Instance.jsonOperation == null)
			{
				return null;
			}
			// The request starts only here; the private overloads return an operation that has not
			// been started.
			Instance.jsonOperation.Start();
			return Instance.jsonOperation;
		}

		/// <summary>
		/// 保存されているリストの取得。
		/// </summary>
		private static JsonOperation LoadAdStatus()
		{
			// Each shorter overload fills the missing callbacks with null and takes deviceId and
			// countryCode from the values LoadAdStatusStart last stored.
			if (DontDestroySingleton<DatabaseServerManager>.Instance == null)
			{
				Debug.Log("AAAAA : DatabaseServerManagerが生成されていません。");
				return null;
			}

			return LoadAdStatus(null, null, DatabaseServerManager.Instance.deviceId, DatabaseServerManager.Instance.countryCode);
		}

		/// <summary>
		/// 保存されているリストの取得。
		/// </summary>
		private static JsonOperation LoadAdStatus(System.Action success)
		{
			if (DontDestroySingleton<DatabaseServerManager>.Instance == null)
			{
				Debug.Log("AAAAA : DatabaseServerManagerが生成されていません。");
				return null;
			}

			return LoadAdStatus(success, null, DatabaseServerManager.Instance.deviceId, DatabaseServerManager.Instance.countryCode);
		}

		/// <summary>
		/// 保存されているリストの取得。
		/// </summary>
		private static JsonOperation LoadAdStatus(System.Action success, System.Action failure)
		{
			if (DontDestroySingleton<DatabaseServerManager>.Instance == null)
			{
				Debug.Log("AAAAA : DatabaseServerManagerが生成されていません。");
				return null;
			}

			return LoadAdStatus(success, failure, DatabaseServerManager.Instance.deviceId, DatabaseServerManager.Instance.countryCode);
		}

		/// <summary>
		/// 保存されているリストの取得。
		/// </summary>
		private static JsonOperation LoadAdStatus(System.Action success, System.Action failure, string deviceId, string countryCode)
		{
			if (DontDestroySingleton<DatabaseServerManager>.Instance == null)
			{
				Debug.Log("AAAAA : DatabaseServerManagerが生成されていません。");
				return null;
			}

			// The check is on url, while the request below goes to GetFullUrl().
			if (string.IsNullOrEmpty(DatabaseServerManager.Instance.url) == true)
			{
				Debug.Log("AAAAA : urlが未設定です。");
				return null;
			}

			// Only deviceId is required; countryCode is not checked and is sent as given, even
			// when empty or null.
			if (string.IsNullOrEmpty(deviceId) == true)
			{
				Debug.Log("AAAAA : deviceIdが未設定です。");
				return null;
			}

			// The form fields are passed as alternating key/value arguments: device_id, then
			// country_code.
			return JsonManager.Create(DatabaseServerManager.Instance.GetFullUrl(), success, failure, "device_id", deviceId, "country_code", countryCode);
		}
		
		/// <summary>
		/// 保存されているリストの取得成功。
		/// </summary>
		public void LoadAdStatusSuccess()
		{
			// Guards against a callback arriving with no operation stored; adList keeps its
			// previous contents in that case.
			if (DatabaseServerManager.Instance.jsonOperation == null)
			{
				return ;
			}

			// Each successful load replaces receiver, and adList then refers to the array parsed
			// from the new reply.
			receiver = DatabaseServerManager.Instance.jsonOperation.GetJson<Receiver>();
			adList = receiver.adList;
			// Runs the lead-dialog check first and then the auto-interstitial check, both for the
			// scene that is active when the reply arrives. A true result from the first does not
			// stop the second.
			SceneCreateAndroidLeadDialogOpen(Application.loadedLevel, Application.loadedLevelName);
			SceneCreateInterstitialAdAutoCreate(Application.loadedLevel, Application.loadedLevelName);
		}

		/// <summary>
		/// シーンが読み込まれたときのコールバック。
		/// </summary>
		void OnLevelWasLoaded()
		{
			// Runs on every scene load and overwrites the values captured in Start.
			loadedLevelName = Application.loadedLevelName;
			loadedLevel = Application.loadedLevel;
		}

		private void AutoInterstitialAd()
		{
			// With no list loaded there is nothing to match, so no ad is shown.
			if (Collection.IsNullOrEmpty(adList) == true)
			{
				return ;
			}

			for (int i = 0; i < adList.Length; i ++)
			{
				// appearanceId 0 equals Mode.None, so such entries, like null ones, never match
				// anything.
				if (adList[i] == null || adList[i].appearanceId == 0)
				{
					continue;
				}

				if (adList[i].appearanceId == (int)Mode.CreateSynchronizationShow)
				{
					// Create-type entries are matched against the scene active right now.
					if (adList[i].state01 == Application.loadedLevel ||
						adList[i].string01 == Application.loadedLevelName)
					{
						InterstitialAdManager.Show();
						break;
					}
				}
				else if (adList[i].appearanceId == (int)Mode.DestroySynchronizationShow)
				{
					// Destroy-type entries are matched against the scene held in the recorded
					// fields. Unlike the static methods, no percentage roll is made here, so the
					// first matching entry always shows an ad and ends the scan.
					if (adList[i].state01 == loadedLevel ||
						adList[i].string01 == loadedLevelName)
					{
						InterstitialAdManager.Show();
						Debug.Log(adList[i].string01);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Finds an entry by its server id and returns it only when its percentage roll succeeds.
		/// Entries are tried in array order, each with its own roll, and null means no list, no
		/// matching id, or every roll failed.
		/// </summary>
		public static Receiver.AdStatus JudgeAdView(int id)
		{
			if (DontDestroySingleton<DatabaseServerManager>.Instance == null)
			{
				return null;
			}

			if (Collection.IsNullOrEmpty(DontDestroySingleton<DatabaseServerManager>.Instance.adList) == true)
			{
				return null;
			}
			
			for (int i = 0; i < DatabaseServerManager.Instance.adList.Length; i ++)
			{
				if (DatabaseServerManager.Instance.adList[i] == null ||
				    DatabaseServerManager.Instance.adList[i].id != id)
				{
					continue;
				}
				
				// Random.Range with int arguments excludes the upper bound, so the roll is 1 to
				// 100. For percentage 30 the entry passes on rolls 1 to 30, which is 30 percent of
				// calls. Percentage 100 or more always passes, and 0 or less never does.
				if (DatabaseServerManager.Instance.adList[i].percentage >= Random.Range(1, 101))
				{
					return DatabaseServerManager.Instance.adList[i];
				}
			}

			return null;
		}

		/// <summary>
		/// 指定したシーンならインタースティシャルを作成(同期)。
		/// </summary>
		public static bool SceneCreateInterstitialAdCreate(int loadedLevel, string loadedLevelName)
		{
			// Returns false without an InterstitialAdManager instance, because there would be
			// nothing to create the ad on.
			if (DontDestroySingleton<InterstitialAdManager>.Instance == null)
			{
				return false;
			}

			// Continues when either autoCreateDestroy or autoShow is enabled; both must be off to
			// stop here.
			if (DontDestroySingleton<InterstitialAdManager>.Instance.autoCreateDestroy == false &&
				DontDestroySingleton<InterstitialAdManager>.Instance.autoShow == false)
			{
				// 自動でインタースティシャルを作成・破棄しない設定、インタースティシャルを自動表示しない設定なら関数終了。
				return false;
			}

			if (DontDestroySingleton<DatabaseServerManager>.Instance == null)
			{
				return false;
			}
			
			if (Collection.IsNullOrEmpty(DontDestroySingleton<DatabaseServerManager>.Instance.adList) == true)
			{
				return false;
			}
			
			for (int i = 0; i < DatabaseServerManager.Instance.adList.Length; i ++)
			{
				if (DatabaseServerManager.Instance.adList[i] == null || DatabaseServerManager.Instance.adList[i].appearanceId == 0)
				{
					continue;
				}
				
				// Only CreateSynchronizationShow entries count here. An entry matches when either
				// its state01 equals the build index or its string01 equals the scene name.
				if (DatabaseServerManager.Instance.adList[i].appearanceId == (int)Mode.CreateSynchronizationShow)
				{
					if (DatabaseServerManager.Instance.adList[i].state01 == loadedLevel ||
						DatabaseServerManager.Instance.adList[i].string01 == loadedLevelName)
					{
						// Each matching entry gets its own roll, so two matching entries at 50
						// percent give a 75 percent chance of reaching Create.
						if (DatabaseServerManager.Instance.adList[i].percentage >= Random.Range(1, 101))
						{
							// Returns whatever Create reports and stops scanning; false below
							// means no entry matched or every roll failed.
							return InterstitialAdManager.Create();
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// シーン削除時、指定したシーンならインタースティシャルを作成(同期)。
		/// </summary>
		public static bool SceneDestroyInterstitialAdCreate(int loadedLevel, string loadedLevelName)
		{
			if (DontDestroySingleton<InterstitialAdManager>.Instance == null)
			{
				return false;
			}

			if (DontDestroySingleton<InterstitialAdManager>.Instance.autoCreateDestroy == false &&
				DontDestroySingleton<InterstitialAdManager>.Instance.autoShow == false)
			{
				// 自動でインタースティシャルを作成・破棄しない設定、インタースティシャルを自動表示しない設定なら関数終了。
				return false;
			}

			if (DontDestroySingleton<DatabaseServerManager>.Instance == null)
			{
				return false;
			}
			
			if (Collection.IsNullOrEmpty(DontDestroySingleton<DatabaseServerManager>.Instance.adList) == true)
			{
				return false;
			}
			
			for (int i = 0; i < DatabaseServerManager.Instance.adList.Length; i ++)
			{
				if (DatabaseServerManager.Instance.adList[i] == null || DatabaseServerManager.Instance.adList[i].appearanceId == 0)
				{
					continue;
				}
				
				// Same checks and roll as the create-time version, but it selects
				// DestroySynchronizationShow entries and is meant to be called with the scene
				// being left.
				if (DatabaseServerManager.Instance.adList[i].appearanceId == (int)Mode.DestroySynchronizationShow)
				{
					if (DatabaseServerManager.Instance.adList[i].state01 == loadedLevel ||
						DatabaseServerManager.Instance.adList[i].string01 == loadedLevelName)
					{
						if (DatabaseServerManager.Instance.adList[i].percentage >= Random.Range(1, 101))
						{
							return InterstitialAdManager.Create();
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 指定したシーンならインタースティシャルを作成(自動)。
		/// </summary>
		public static bool SceneCreateInterstitialAdAutoCreate(int loadedLevel, string loadedLevelName)
		{
			if (DontDestroySingleton<InterstitialAdManager>.Instance == null)
			{
				return false;
			}

			if (DontDestroySingleton<InterstitialAdManager>.Instance.autoCreateDestroy == false &&
				DontDestroySingleton<InterstitialAdManager>.Instance.autoShow == false)
			{
				// 自動でインタースティシャルを作成・破棄しない設定、インタースティシャルを自動表示しない設定なら関数終了。
				return false;
			}

			if (DontDestroySingleton<DatabaseServerManager>.Instance == null)
			{
				return false;
			}
			
			if (Collection.IsNullOrEmpty(DontDestroySingleton<DatabaseServerManager>.Instance.adList) == true)
			{
				return false;
			}
			
			for (int i = 0; i < DatabaseServerManager.Instance.adList.Length; i ++)
			{
				if (DatabaseServerManager.Instance.adList[i] == null || DatabaseServerManager.Instance.adList[i].appearanceId == 0)
				{
					continue;
				}
				
				// Selects CreateAutoShow entries, and a successful roll goes to AutoShowCreateAd
				// instead of Create.
				if (DatabaseServerManager.Instance.adList[i].appearanceId == (int)Mode.CreateAutoShow)
				{
					if (DatabaseServerManager.Instance.adList[i].state01 == loadedLevel ||
						DatabaseServerManager.Instance.adList[i].string01 == loadedLevelName)
					{
						if (DatabaseServerManager.Instance.adList[i].percentage >= Random.Range(1, 101))
						{
							return InterstitialAdManager.AutoShowCreateAd();
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// シーン削除時、指定したシーンならインタースティシャルを作成(自動)。
		/// </summary>
		public static bool SceneDestroyInterstitialAdAutoCreate(int loadedLevel, string loadedLevelName)
		{
			if (DontDestroySingleton<InterstitialAdManager>.Instance == null)
			{
				return false;
			}

			if (DontDestroySingleton<InterstitialAdManager>.Instance.autoCreateDestroy == false &&
				DontDestroySingleton<InterstitialAdManager>.Instance.autoShow == false)
			{
				// 自動でインタースティシャルを作成・破棄しない設定、インタースティシャルを自動表示しない設定なら関数終了。
				return false;
			}

			if (DontDestroySingleton<DatabaseServerManager>.Instance == null)
			{
				return false;
			}
			
			if (Collection.IsNullOrEmpty(DontDestroySingleton<DatabaseServerManager>.Instance.adList) == true)
			{
				return false;
			}
			
			for (int i = 0; i < DatabaseServerManager.Instance.adList.Length; i ++)
			{
				if (DatabaseServerManager.Instance.adList[i] == null || DatabaseServerManager.Instance.adList[i].appearanceId == 0)
				{
					continue;
				}
				
				// Selects DestroyAutoShow entries and, like the auto-create version, hands a
				// successful roll to AutoShowCreateAd.
				if (DatabaseServerManager.Instance.adList[i].appearanceId == (int)Mode.DestroyAutoShow)
				{
					if (DatabaseServerManager.Instance.adList[i].state01 == loadedLevel ||
						DatabaseServerManager.Instance.adList[i].string01 == loadedLevelName)
					{
						if (DatabaseServerManager.Instance.adList[i].percentage >= Random.Range(1, 101))
						{
							return InterstitialAdManager.AutoShowCreateAd();
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// 指定したシーンならリードダイアログを表示(同期)。
		/// </summary>
		public static bool SceneCreateAndroidLeadDialogOpen(int loadedLevel, string loadedLevelName)
		{
			if (DontDestroySingleton<DatabaseServerManager>.Instance == null)
			{
				return false;
			}

			// The dialog reference is set on the singleton; without it nothing can be opened, so
			// the method returns false.
			if (DontDestroySingleton<DatabaseServerManager>.Instance.androidLeadDialog == null)
			{
				return false;
			}

			if (Collection.IsNullOrEmpty(DontDestroySingleton<DatabaseServerManager>.Instance.adList) == true)
			{
				return false;
			}
			
			for (int i = 0; i < DatabaseServerManager.Instance.adList.Length; i ++)
			{
				if (DatabaseServerManager.Instance.adList[i] == null || DatabaseServerManager.Instance.adList[i].appearanceId == 0)
				{
					continue;
				}
				
				// Unlike the interstitial methods, the scene is matched before the mode, and only
				// the two lead-dialog modes can pass the next test.
				if (DatabaseServerManager.Instance.adList[i].state01 == loadedLevel ||
					DatabaseServerManager.Instance.adList[i].string01 == loadedLevelName)
				{
					// The user's saved country code, lowercased, picks the variant. LeadDialogJP
					// entries apply only when it is jp, and LeadDialog entries only when it is
					// anything else. For example, JP matches LeadDialogJP, and us matches
					// LeadDialog.
					if ((DatabaseServerManager.Instance.adList[i].appearanceId == (int)Mode.LeadDialogJP &&
					     SaveAndLoad.GetUserData().countryCode.ToLower() == "jp") ||
					    (DatabaseServerManager.Instance.adList[i].appearanceId == (int)Mode.LeadDialog &&
					     SaveAndLoad.GetUserData().countryCode.ToLower() != "jp"))
					{
						if (DatabaseServerManager.Instance.adList[i].percentage >= Random.Range(1, 101))
						{
							// The entry's string02 is passed to the dialog, and true is returned
							// at once, so at most one dialog opens per call.
							DatabaseServerManager.Instance.androidLeadDialog.Show(DatabaseServerManager.Instance.adList[i].string02);
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// シーン削除時、指定したシーンならリードダイアログを表示(同期)。
		/// </summary>
		public static bool SceneDestroyAndroidLeadDialogOpen(int loadedLevel, string loadedLevelName)
		{
			// Runs exactly the same steps as SceneCreateAndroidLeadDialogOpen; only the name
			// differs, so callers use it for the scene being left.
			if (DontDestroySingleton<DatabaseServerManager>.Instance == null)
			{
				return false;
			}

			if (DontDestroySingleton<DatabaseServerManager>.Instance.androidLeadDialog == null)
			{
				return false;
			}

			if (Collection.IsNullOrEmpty(DontDestroySingleton<DatabaseServerManager>.Instance.adList) == true)
			{
				return false;
			}
			
			for (int i = 0; i < DatabaseServerManager.Instance.adList.Length; i ++)
			{
				if (DatabaseServerManager.Instance.adList[i] == null ||
					DatabaseServerManager.Instance.adList[i].appearanceId == 0)
				{
					continue;
				}
				
				if (DatabaseServerManager.Instance.adList[i].state01 == loadedLevel ||
					DatabaseServerManager.Instance.adList[i].string01 == loadedLevelName)
				{
					if ((DatabaseServerManager.Instance.adList[i].appearanceId == (int)Mode.LeadDialogJP &&
					     SaveAndLoad.GetUserData().countryCode.ToLower() == "jp") ||
					    (DatabaseServerManager.Instance.adList[i].appearanceId == (int)Mode.LeadDialog &&
					     SaveAndLoad.GetUserData().countryCode.ToLower() != "jp"))
					{
						if (DatabaseServerManager.Instance.adList[i].percentage >= Random.Range(1, 101))
						{
							DatabaseServerManager.Instance.androidLeadDialog.Show(DatabaseServerManager.Instance.adList[i].string02);
							return true;
						}
					}
				}
			}
			
			return false;
		}

		/// <summary>
		/// 指定したシーンならリードダイアログを表示(自動)。
		/// </summary>
		public static bool SceneCreateAndroidLeadDialogAutoOpen(int loadedLevel, string loadedLevelName)
		{
			// Same steps as SceneCreateAndroidLeadDialogOpen: scene match, country-specific mode,
			// then a percentage roll before showing string02.
			if (DontDestroySingleton<DatabaseServerManager>.Instance == null)
			{
				return false;
			}

			if (DontDestroySingleton<DatabaseServerManager>.Instance.androidLeadDialog == null)
			{
				return false;
			}

			if (Collection.IsNullOrEmpty(DontDestroySingleton<DatabaseServerManager>.Instance.adList) == true)
			{
				return false;
			}
			
			for (int i = 0; i < DatabaseServerManager.Instance.adList.Length; i ++)
			{
				if (DatabaseServerManager.Instance.adList[i] == null ||
					DatabaseServerManager.Instance.adList[i].appearanceId == 0)
				{
					continue;
				}
				
				if (DatabaseServerManager.Instance.adList[i].state01 == loadedLevel ||
					DatabaseServerManager.Instance.adList[i].string01 == loadedLevelName)
				{
					if ((DatabaseServerManager.Instance.adList[i].appearanceId == (int)Mode.LeadDialogJP &&
					     SaveAndLoad.GetUserData().countryCode.ToLower() == "jp") ||
					    (DatabaseServerManager.Instance.adList[i].appearanceId == (int)Mode.LeadDialog &&
					     SaveAndLoad.GetUserData().countryCode.ToLower() != "jp"))
					{
						if (DatabaseServerManager.Instance.adList[i].percentage >= Random.Range(1, 101))
						{
							DatabaseServerManager.Instance.androidLeadDialog.Show(DatabaseServerManager.Instance.adList[i].string02);
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// シーン削除時、指定したシーンならリードダイアログを表示(自動)。
		/// </summary>
		public static bool SceneDestroyAndroidLeadDialogAutoOpen(int loadedLevel, string loadedLevelName)
		{
			// Same steps as the other three lead-dialog methods, called by name for the scene
			// being left.
			if (DontDestroySingleton<DatabaseServerManager>.Instance == null)
			{
				return false;
			}

			if (DontDestroySingleton<DatabaseServerManager>.Instance.androidLeadDialog == null)
			{
				return false;
			}

			if (Collection.IsNullOrEmpty(DontDestroySingleton<DatabaseServerManager>.Instance.adList) == true)
			{
				return false;
			}
			
			for (int i = 0; i < DatabaseServerManager.Instance.adList.Length; i ++)
			{
				if (DatabaseServerManager.Instance.adList[i] == null ||
					DatabaseServerManager.Instance.adList[i].appearanceId == 0)
				{
					continue;
				}
				
				if (DatabaseServerManager.Instance.adList[i].state01 == loadedLevel ||
					DatabaseServerManager.Instance.adList[i].string01 == loadedLevelName)
				{
					if ((DatabaseServerManager.Instance.adList[i].appearanceId == (int)Mode.LeadDialogJP &&
					     SaveAndLoad.GetUserData().countryCode.ToLower() == "jp") ||
					    (DatabaseServerManager.Instance.adList[i].appearanceId == (int)Mode.LeadDialog &&
					     SaveAndLoad.GetUserData().countryCode.ToLower() != "jp"))
					{
						if (DatabaseServerManager.Instance.adList[i].percentage >= Random.Range(1, 101))
						{
							DatabaseServerManager.Instance.androidLeadDialog.Show(DatabaseServerManager.Instance.adList[i].string02);
							return true;
						}
					}
				}
			}

			return false;
		}

		//----------------------------------------------------
		// クラス定義
		//----------------------------------------------------

		/// <summary>
		/// 配置先モード。
		/// </summary>
		public enum Mode
		{
			/// <summary>
			/// appearanceId from the server is compared with these numbers: None is 0 and
			/// CreateSynchronizationShow through LeadDialog are 1 to 6.
			/// </summary>
			None,
			CreateSynchronizationShow,		// 作成時同期型表示
			DestroySynchronizationShow,		// 削除時同期型表示
			CreateAutoShow,					// 作成時自動表示
			DestroyAutoShow,				// 削除時自動表示
			LeadDialogJP,					// 終了ダイアログ(日本)
			LeadDialog,						// 終了ダイアログ(日本以外)
			/// <summary>
			/// The numbering restarts here, so TitleIn through StageMainOut equal 1 to 4, the same
			/// numbers as the four interstitial modes above.
			/// </summary>
			TitleIn = 1,					// タイトル(入室時)
			TitleOut,						// タイトル(退室時)
			StageMainIn,					// ステージメイン(入室時)
			StageMainOut,					// ステージメイン(退室時)

			// 下記OBSOLETE。
			ExitCenterButtonJapanese = 2,	// タイトル終了中央表示ボタン(日本)
			/// <summary>
			/// These two take the explicit values 2 and 3, the same as TitleOut and StageMainIn.
			/// </summary>
			ExitCenterButton = 3,			// タイトル終了中央表示ボタン(日本以外)
		}

		/// <summary>
		/// リストデータ。
		/// </summary>
		[System.Serializable]
		public class Receiver
		{
			/// <summary>
			/// リストデータ。
			/// </summary>
			public AdStatus[] adList;

			/// <summary>
			/// 広告状態データ。
			/// </summary>
			[System.Serializable]
			public class AdStatus
			{
				/// <summary>
				/// Looked up by JudgeAdView when a caller asks for a specific entry.
				/// </summary>
				public int id;
				public int activeFlag;
				/// <summary>
				/// Compared with the integer values of Mode; 0 makes every check skip the entry.
				/// </summary>
				public int appearanceId;			// 出現場所ID。
				/// <summary>
				/// Compared with a roll of 1 to 100; values outside that range make the entry
				/// always or never fire.
				/// </summary>
				public int percentage;				// 出現確率1％～100％。
				/// <summary>
				/// Compared with the scene's build index. A match here or on string01 is enough.
				/// </summary>
				public int state01;
				public int state02;
				public int state03;
				public int state04;
				public int state05;
				public int state06;
				/// <summary>
				/// Compared with the scene name as an alternative to state01. The instance-side
				/// check also logs it when a destroy-time interstitial is shown.
				/// </summary>
				public string string01;
				/// <summary>
				/// Passed to AndroidLeadDialog.Show when a lead-dialog entry fires.
				/// </summary>
				public string string02;
			}
		}
	}
}
