using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using LansaNo.App.Action;
using LansaNo.Utility;
using UniRx;

namespace LansaNo.App.Timeline
{
	/// <summary>
	/// イベントのテキストアクション
	/// </summary>
	public class EventText : PlayableBehaviour
	{
		/// <summary>
		/// ディレクター
		/// </summary>
		public PlayableDirector Director;
		/// <summary>
		/// イベント用のゲームオブジェクト
		/// </summary>
		public GameObject Event;
		/// <summary>
		/// 文章のId
		/// </summary>
		public string TextId;
	
		/// <summary>
		/// ストリーム処理
		/// </summary>
		ReactiveProperty<bool> _StreamFinish = new ReactiveProperty<bool>();
		/// <summary>
		/// 実行中かどうか
		/// </summary>
		private bool _IsPlay;
		/// <summary>
		/// ストップするタイプ
		/// </summary>
		public StopType StopType;
		/// <summary>
		/// スピード
		/// </summary>
		public float Speed;
	
		/// <summary>
		/// グラフが開始した時に呼び出される
		/// </summary>
		public override void OnGraphStart(Playable playable)
		{
		}
	
		/// <summary>
		/// グラフが停止した時に呼び出される
		/// </summary>
		public override void OnGraphStop(Playable playable)
		{
		}
	
		/// <summary>
		/// トラックが再生を開始した時に呼び出される
		/// </summary>
		public override void OnBehaviourPlay(Playable playable, FrameData info)
		{
			if (!_IsPlay)
			{
				_IsPlay = true;
				// When StopType is Start, the timeline waits at the start of the clip until the
				// text has been read and dismissed.
				if (StopType == StopType.Start)
				{
					Director.Pause();
				}
	
				Event.GetComponent<EventTextAnimation>().Run(TextData.Get(TextId), Speed, () =>
				{
					_StreamFinish.Value = true;
				});
	
				// This subscription is never disposed; it fires once when the finish flag turns
				// true.
				_StreamFinish
					.Where(x => x)
					.Where(_ => StopType == StopType.Start)
					.Subscribe(x =>
					{
						Director.Resume();
					});
			}
		}
	
		/// <summary>
		/// トラックが再生を停止した時に呼び出される
		/// </summary>
		public override void OnBehaviourPause(Playable playable, FrameData info)
		{
			// 停止時にはEvent発行しない
			if (0 == playable.GetTime())
			{
				return;
			}
	
			if (_IsPlay)
			{
				// When StopType is End, the timeline waits at the end of the clip; if the text has
				// already finished, it resumes at once.
				if (StopType == StopType.End)
				{
					Director.Pause();
				}
				_StreamFinish
					.Where(x => x)
					.Where(_ => StopType == StopType.End)
					.Subscribe(x =>
					{
						Director.Resume();
					});
			}
		}
	
		/// <summary>
		/// 描画直前に呼び出される
		/// </summary>
		public override void PrepareFrame(Playable playable, FrameData info)
		{
		}
	}
}
