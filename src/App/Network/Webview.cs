/*
 * Keeps one web view alive across scenes and opens server pages in it. The static Show methods
 * load a relative content URL, filling in the saved user id and, for goods, a capsule id, and then
 * make the view visible. Pages answer through the message callback passed to Init in Start:
 * "close" hides the view and "success" runs the callback stored by the last form method. Hide
 * blanks the page, drops the success callback and fires the stored hide callback once.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;

using LansaNo.App.Manager;

namespace LansaNo.App.Network
{
	[RequireComponent (typeof(WebViewObject))]
	[RequireComponent(typeof(Utility.DontDestroy))]
	public class Webview : MonoBehaviour {

        //  空URL.
        const string UrlBlank = "content/?mode=info&target=blank";
		
		//	フォーム：カレンダーイベント抽選.
		const string UrlSignForm    = "content/?mode=application_raffle_for_sign&user_id={0}";

		//	フォーム：カレンダーイベント当選.
		const string UrlGoodsForm        = "content/?mode=application_delivery_for_goods&user_id={0}&capsule_id={1}";

		//	リスト：ギフトレート.
		const string UrlGoodsList        = "content/?mode=info&target=present_rates&gacha_id=1";

		//	お問い合わせ.
		const string UrlInquiry        = "content/?mode=inquiry&user_id={0}";

		//	特定商取引法.
		const string UrlNbosctl        = "content/?mode=info&target=notation_based_on_speified_commercial_transaction_law";

		//	ToS.
		const string UrlToS        = "content/?mode=info&target=rules";

		//	フォーム：ノベルティ申し込み.
		const string UrlGameConsoleForm    = "content/?mode=application_delivery_for_console&user_id={0}";

		//  インスタンス.
		static Webview	_Instance;

		//  View.
		WebViewObject				_View;

		//  継続ボタンを押した際のコールバック.
        UnityEngine.Events.UnityAction _CallbackSuccess;

		//  Webviewを非表示にした際のコールバック.
        UnityEngine.Events.UnityAction _CallbackHide;

        // Use this for initialization
        void Awake() 
		{
			//	インスタンス.
			if(_Instance == null)
			{
				// The first Webview becomes the static instance that every Show method goes
				// through; later ones destroy their GameObject.
				_Instance = this;
			}
			else
			{
				Destroy(gameObject);
			}
			
			//	View取得.
			_View = GetComponent<WebViewObject>();
		}
		
		void Start() 
		{
			//	初期化.
			_View.Init(
				(msg) =>
				{
					// Any message other than "close" and "success" is ignored.
					switch(msg)
					{
						//	閉じる.
						case "close":			Hide();				break;

						//	成功.
						case "success":		
							// A "success" message leaves _CallbackSuccess in place, so repeated
							// messages call it again until Hide clears it.
							if(_CallbackSuccess != null) _CallbackSuccess();
							break;
					}
				}, 
				false,
				string.Empty,
				null,
                (msg) =>
                {
					// This callback ignores its message and runs giveMeResult() in the page.
					_View.EvaluateJS("javascript:void(giveMeResult());");
                },
				true
			);
		}
		
		// Update is called once per frame
		void Update() 
		{
		}

        /// <summary>
        /// 表示.
        /// </summary>
        void Show ()
        {

            // Show only changes visibility; each caller loads its URL before calling it.
            _View.SetVisibility(true);
        }

        /// <summary>
        /// 非表示.
        /// </summary>
        void Hide ()
        {
			_View.SetVisibility(false);
			
			//	空のURLを開く.
			if(_Instance != null)
			{
				// Loading UrlBlank replaces the form that was shown, so the closed page doesn't
				// stay loaded in the hidden view.
				_Instance._View.LoadURL(UrlBlank);
			}

			//	コールバック初期化.
			_CallbackSuccess = null;

			if(_CallbackHide != null)
			{
				// The hide callback is copied and cleared before it runs, so a callback that opens
				// another form can set a new _CallbackHide without it being wiped.
				var callbackHide = _CallbackHide;
				_CallbackHide = null;
				callbackHide();
			}
        }

        /// <summary>
        /// サイン会フォームを表示する.
        /// </summary>
        public static void ShowSignForm (UnityAction cb)
        {
			// With no instance yet, every Show method returns without doing anything, and the
			// callbacks passed to it are never stored.
			if(_Instance == null) return;
			
			//	継続ボタンを押した際のコールバックを設定.
			_Instance._CallbackSuccess = cb;

			//	URL設定.
			_Instance._View.LoadURL(string.Format(UrlSignForm, SaveManager.Instance.Gacha.UserId));

			_Instance.Show();
        }

        /// <summary>
        /// グッズ申し込みフォームを表示する.
        /// </summary>
        public static void ShowGoodsForm (int capsule_id,
			UnityEngine.Events.UnityAction success,
			UnityEngine.Events.UnityAction hide)
        {
			if(_Instance == null) return;
			
			//	継続ボタンを押した際のコールバックを設定.
			_Instance._CallbackSuccess = success;
			// Both callbacks are replaced, so null arguments clear any earlier ones.
			_Instance._CallbackHide = hide;

			//	URL設定.
			_Instance._View.LoadURL(string.Format(UrlGoodsForm, SaveManager.Instance.Gacha.UserId, 
					capsule_id));

			_Instance.Show();
        }

        /// <summary>
        /// ギフトレートを表示する.
        /// </summary>
        public static void ShowGoodsList()
        {
			// Info pages set no callbacks; after a Hide, a "success" message from them runs
			// nothing.
			if(_Instance == null) return;
			
			//	URL設定.
			_Instance._View.LoadURL(UrlGoodsList);

			_Instance.Show();
        }

        /// <summary>
        /// お問い合わせを表示する.
        /// </summary>
        public static void ShowInquiry()
        {
			if(_Instance == null) return;
			
			//	URL設定.
			_Instance._View.LoadURL(string.Format(UrlInquiry, SaveManager.Instance.Gacha.UserId));

			_Instance.Show();
        }

        /// <summary>
        /// 特定商取引法を表示する.
        /// </summary>
        public static void ShowNbosctl()
        {
			if(_Instance == null) return;
			
			//	URL設定.
			_Instance._View.LoadURL(UrlNbosctl);

			_Instance.Show();
        }

        /// <summary>
        /// ToSを表示する.
        /// </summary>
        public static void ShowToS()
        {
			if(_Instance == null) return;
			
			//	URL設定.
			_Instance._View.LoadURL(UrlToS);

			_Instance.Show();
        }

        /// <summary>
        /// ゲーム機抽選.
        /// </summary>
        public static void ShowGameConsoleForm(UnityEngine.Events.UnityAction success,
			UnityEngine.Events.UnityAction hide)
        {
			if(_Instance == null) return;
			
			//	継続ボタンを押した際のコールバックを設定.
			_Instance._CallbackSuccess = success;
			_Instance._CallbackHide = hide;

			//	URL設定.
			_Instance._View.LoadURL(string.Format(UrlGameConsoleForm, SaveManager.Instance.Gacha.UserId));

			_Instance.Show();
        }
	}
}
