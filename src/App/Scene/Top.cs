/*
 * Runs the title screen. It plays the title music and wires the easy, normal and hard buttons to
 * open the select scene at that level. On each Init it starts a startup coroutine. The coroutine
 * cancels expired unaccepted gacha items through the server, shows popups for expired and
 * still-valid items, may move on to the gacha scene, and then checks the app version once. A local
 * flag, shared by the button handlers and the scene-change subscription, blocks a second
 * transition until the Top scene is entered again.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using LansaNo.App.Manager;
using LansaNo.Core.UI;
using UnityEngine.Events;
using LansaNo.App.Network;
using LansaNo.App.Network.Api;
using UniRx;
using LansaNo.App.Presenter;

namespace LansaNo.App.Scene
{
	/// <summary>
	/// トップ
	/// </summary>
	public class Top : Base
	{
		/// <summary>
		/// トップボタン
		/// </summary>
		[SerializeField]
		private Button _BtnStart;
		/// <summary>
		/// トップボタン
		/// </summary>
		[SerializeField]
		private Button _BtnEasy;
		/// <summary>
		/// トップボタン
		/// </summary>
		[SerializeField]
		private Button _BtnNormal;
		/// <summary>
		/// トップボタン
		/// </summary>
		[SerializeField]
		private Button _BtnHard;
		/// <summary>
		/// デバッグボタン
		/// </summary>
		[SerializeField]
		private Button _BtnDebug;
	
		private void Start()
		{
			// Set when a transition starts so further button taps are dropped by the Where
			// filters; it is cleared only by the subscription below.
			var isTransition = false;
			// Each time the scene named Top is shown again, the buttons are re-enabled and the
			// title music restarts.
			SceneManager.Instance
		  		.OnChangeScene()
				.Where(x => x.Name.Equals(nameof(Top)))
		 		.Do((_) => isTransition = false)
				.Do((_) => SoundManager.Instance?.PlayBgm(SoundManager.Bgm.Top))
				.Subscribe()
				.AddTo(this);
			SoundManager.Instance?.PlayBgm(SoundManager.Bgm.Top);
			var transition = new UnityAction<Type>((type) =>
		   	{
				isTransition = true;
				SceneManager.Instance.Change(type.Name);
				// 遷移時にSE再生
				PlaySe();
			});
			// スタートボタンを押されたら選択画面へ遷移
			_BtnEasy.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
				.Where(_ => !isTransition)
				.Subscribe(_ =>
				{
					Select.ChangeLevel(Stage.Level.EASY);
					transition(typeof(Select));
				});
			// スタートボタンを押されたら選択画面へ遷移
			_BtnNormal.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
				.Where(_ => !isTransition)
				.Subscribe(_ =>
				{
					Select.ChangeLevel(Stage.Level.NORMAL);
					transition(typeof(Select));
				});
			// スタートボタンを押されたら選択画面へ遷移
			_BtnHard.OnClickAsObservable()
				.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
				.Where(_ => !isTransition)
				.Subscribe(_ =>
				{
					Select.ChangeLevel(Stage.Level.HARD);
					transition(typeof(Select));
				});
	
			Ad.AdRectangle.Hide();
		}
	
	    /// <summary>
	    /// Run is started on every Init, so any of its checks not guarded by a Config flag repeat
	    /// whenever this scene is initialized.
	    /// </summary>
	    protected override void Init()
	    {
	        base.Init();
	        StartCoroutine(Run());
	    }
	
		/// <summary>
		/// バージョン情報
		/// </summary>
		[Serializable]
		private class Urls {
			public string android;
			public string ios;
		}
		/// <summary>
		/// 起動時処理
		/// </summary>
		private IEnumerator Run ()
		{
			// The old value is kept before being set, so the campaign check below runs only on the
			// first pass while IsOnceRun was still false.
			var run = Config.IsOnceRun;
			Config.IsOnceRun = true;
			yield return null;
	
			// ガチャ期限切れチェック
			if (!run && SaveManager.Instance.Campaign.IsNotAccepted) {
				Config.IsShowGameCampaign = true;
			}
			if (SaveManager.Instance.Gacha.NotAccepted.Count > 0 || Config.IsShowGameCampaign) {
				var isExpired = false;
				var isInTime = false;
				var time = TimeManager.Instance.NowTime;
				for (var i = 0; i < SaveManager.Instance.Gacha.NotAccepted.Count; i++) {
					var item = SaveManager.Instance.Gacha.NotAccepted[i];
					if (!item.IsInTime(time)) {
						isExpired = true;
						// カード取りこぼし
						var isClose = false;
						ConnectionManager.Instance.BeginConnect();
						ConnectionManager.Instance
							.Connect(ApiManager.Instance.CancelGoods(item.Id))
							.Take(1)
							.Subscribe(_ => {}, () => 
							{
								isClose = true;
								SaveManager.Instance.Gacha.NotAccepted.Remove(item);
								ConnectionManager.Instance.EndConnect();
								// Removing the item shifts the next one into index i, so i is
								// stepped back to revisit that index after the loop's increment.
								// The while below holds the loop until this completion callback
								// has run.
								i--;
							});
						while (!isClose) { yield return null; }
					} else {
						isInTime = true;
					}
				}
				if (isExpired) {
					SaveManager.Instance.Save();
					var isNext = false;
					var param = new PopupParam();
					param.SetParam(new NotAcceptedPresenter.PopupParam{ ShowType = NotAcceptedPresenter.ShowType.TimeOver });
					param.SetClose(() => isNext = true);
					UIManager.Instance.Show(nameof(NotAcceptedPresenter), param);
					while (!isNext) { yield return null; }
				}
				// Reached when at least one item is still within its time or the campaign flag is
				// set. After that popup closes, the scene changes to the gacha scene.
				if (isInTime || Config.IsShowGameCampaign) {
					var isNext = false;
					var param = new PopupParam();
					param.SetParam(new NotAcceptedPresenter.PopupParam{ ShowType = NotAcceptedPresenter.ShowType.InTime });
					param.SetClose(() => isNext = true);
					UIManager.Instance.Show(nameof(NotAcceptedPresenter), param);
					while (!isNext) { yield return null; }
	
					SceneManager.Instance.Change(nameof(Gacha), true);
				}
			}
	
			// バージョン情報をチェック
			if (!Config.IsCheckVersion) {
				Config.IsCheckVersion = true;
				// Guarded by IsCheckVersion so it runs once, and the coroutine waits for the first
				// result. An actions value other than 1 or 2 shows no popup.
				yield return ApiManager.Instance.VersionChecks(result =>
				{
					switch (result.actions) {
						case 0: { break; }
						case 1: {
							// 閉じれないメッセージ
							var param = new PopupParam();
							var messageParam = MessagePopup.GetParamOne(string.Empty, result.messages);
							messageParam.ShowType = MessagePopup.ShowType.None;
							param.SetParam(messageParam);
							UIManager.Instance.Show(nameof(MessagePopup), param);
							break;
						}
						case 2: {
							var urls = JsonUtility.FromJson<Urls>(result.urls);
							var param = new PopupParam();
							var messageParam = MessagePopup.GetParamOne(string.Empty, result.messages);
							messageParam.IsContinue = true;
							// The store URL of the platform the game runs on is opened.
							messageParam.Callback0 = () => Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? urls.ios : urls.android);
							param.SetParam(messageParam);
							UIManager.Instance.Show(nameof(MessagePopup), param);
							break;
						}
					}
				})
				.Take(1)
				.ToYieldInstruction()
				.AddTo(this);
			}
		}
	}
}
