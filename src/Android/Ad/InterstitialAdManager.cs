/*
 * Wraps an Android interstitial ad for a Unity object that persists across scenes, forwarding
 * requests through CallStaticAction, which is inherited from the singleton base class. Every entry
 * point first checks that id is set and, when isJapanese is on, that the user's country is "jp".
 * Create and AutoCreateDestroy pass this object's name along with the names of the private
 * handlers at the end of the class. The static mode field records the last request or handler.
 */
using System;

using UnityEngine;
using ObveZa.MonoBehaviour.Singleton;

namespace ObveZa.Android.Ad {
	public class InterstitialAdManager : ObveZa.MonoBehaviour.Singleton.DontDestroyAndroidSingleton<InterstitialAdManager> {
		/// <summary>
		/// Create and Show are set by the static calls, and the other values are set by the handler
		/// of the same name.
		/// </summary>
		public enum Mode {
			None,
			Create,
			ReceiveAd,
			Show,
			PresentScreen,
			LeaveApplication,
			FailedToReceiveAd,
			DismissScreen
		}
		/// <summary>
		/// This is static and overwritten by each Create, Show or handler call, so it holds only
		/// the most recent event.
		/// </summary>
		static public Mode mode = Mode.None;

		[SerializeField]
		public string id;

		public bool autoShow;

		public bool autoCreateDestroy;

		public bool isJapanese;

		/// <summary>
		/// This flag is consumed by LateUpdate.
		/// </summary>
		bool isCreate = false;

		bool autoStart = false;

		void Awake() {
			base.Awake();
		}

		// Use this for initialization
		void Start() {
			if(autoStart) {
				isCreate = true;
			}

			// AutoCreateDestroy runs once at startup, and its result is ignored.
			if(autoCreateDestroy) {
				AutoCreateDestroy();
			}
		}

		void OnEnable() {
			if(autoStart) {
				isCreate = true;
			}
		}

		void LateUpdate() {
			// The flag is cleared before the call, so AutoShowCreate runs once for each time the
			// flag is set, even if it returns false.
			if(isCreate) {
				isCreate = false;
				AutoShowCreate();
			}
		}

		public static bool AutoShowCreateAd() {
			if(DontDestroySingleton<InterstitialAdManager>.Instance == null) {
				return false;
			}
			return DontDestroySingleton<InterstitialAdManager>.Instance.AutoShowCreate();
		}

		/// <summary>
		/// This returns false without calling out when id is empty or the country check fails. For
		/// example, "JP" lowercases to "jp" and passes, while "US" fails. It leaves mode unchanged.
		/// </summary>
		public bool AutoShowCreate() {
			if(string.IsNullOrEmpty(id)) {
				return false;
			}

			if(isJapanese) {
				if(UserDataManager.GetCountry().ToLower() != "jp") {
					return false;
				}
			}

			return CallStaticAction("AutoShowCreate", id);
		}

		public static bool Create() {
			if(DontDestroySingleton<InterstitialAdManager>.Instance == null) {
				return false;
			}

			if(string.IsNullOrEmpty(DontDestroySingleton<InterstitialAdManager>.Instance.id)) {
				return false;
			}

			if(DontDestroySingleton<InterstitialAdManager>.Instance.isJapanese) {
				if(UserDataManager.GetCountry().ToLower() != "jp") {
					return false;
				}
			}

			// When autoCreateDestroy is set, the Show call below immediately replaces this with
			// Mode.Show.
			mode = Mode.Create;

			if(DontDestroySingleton<InterstitialAdManager>.Instance.autoCreateDestroy) {
				return Show();
			}
			else {
				// The arguments are the id followed by five pairs, each made of this object's name
				// and a handler method name.
				return DontDestroySingleton<InterstitialAdManager>.Instance.CallStaticAction
					(
						"Create",
						DontDestroySingleton<InterstitialAdManager>.Instance.id,
						DontDestroySingleton<InterstitialAdManager>.Instance.gameObject.name,
						"OnReceiveAd",
						DontDestroySingleton<InterstitialAdManager>.Instance.gameObject.name,
						"OnPresentScreen",
						DontDestroySingleton<InterstitialAdManager>.Instance.gameObject.name,
						"OnLeaveApplication",
						DontDestroySingleton<InterstitialAdManager>.Instance.gameObject.name,
						"OnFailedToReceiveAd",
						DontDestroySingleton<InterstitialAdManager>.Instance.gameObject.name,
						"OnDismissScreen"
					);
			}
		}

		public static bool Show() {
			if(DontDestroySingleton<InterstitialAdManager>.Instance == null) {
				return false;
			}

			if(string.IsNullOrEmpty(DontDestroySingleton<InterstitialAdManager>.Instance.id)) {
				return false;
			}

			if(DontDestroySingleton<InterstitialAdManager>.Instance.isJapanese) {
				if(UserDataManager.GetCountry().ToLower() != "jp") {
					return false;
				}
			}

			mode = Mode.Show;
			// Unlike Create, this passes no id, only the action name.
			return DontDestroySingleton<InterstitialAdManager>.Instance.CallStaticAction("Show");
		}

		public static bool AutoCreateDestroy() {
			if(DontDestroySingleton<InterstitialAdManager>.Instance == null) {
				return false;
			}

			if(string.IsNullOrEmpty(DontDestroySingleton<InterstitialAdManager>.Instance.id)) {
				return false;
			}

			if(DontDestroySingleton<InterstitialAdManager>.Instance.isJapanese) {
				if(UserDataManager.GetCountry().ToLower() != "jp") {
					return false;
				}
			}

			// This uses the same argument layout as Create but does not change mode.
			return DontDestroySingleton<InterstitialAdManager>.Instance.CallStaticAction
						(
							"AutoCreateDestroy",
							DontDestroySingleton<InterstitialAdManager>.Instance.id,
							DontDestroySingleton<InterstitialAdManager>.Instance.gameObject.name,
							"OnReceiveAd",
							DontDestroySingleton<InterstitialAdManager>.Instance.gameObject.name,
							"OnPresentScreen",
							DontDestroySingleton<InterstitialAdManager>.Instance.gameObject.name,
							"OnLeaveApplication",
							DontDestroySingleton<InterstitialAdManager>.Instance.gameObject.name,
							"OnFailedToReceiveAd",
							DontDestroySingleton<InterstitialAdManager>.Instance.gameObject.name,
							"OnDismissScreen"
						);
		}

		/// <summary>
		/// Raises the ad received event.
		/// </summary>
		void OnReceiveAd() {
			// Each handler is named in the argument lists above and only records its Mode value.
			mode = Mode.ReceiveAd;

		}

		void OnPresentScreen() {
			mode = Mode.PresentScreen;
		}

		void OnLeaveApplication() {
			mode = Mode.LeaveApplication;

		}

		void OnFailedToReceiveAd() {
			mode = Mode.FailedToReceiveAd;

		}

		void OnDismissScreen() {
			mode = Mode.DismissScreen;
		}

	}
}
