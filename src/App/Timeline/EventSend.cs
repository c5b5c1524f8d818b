using UnityEngine;
using UnityEngine.Playables;
using LansaNo.App.Action;

namespace LansaNo.App.Timeline
{
	/// <summary>
	/// イベントを送信
	/// </summary>
	public class EventSend : PlayableBehaviour
	{
		/// <summary>
		/// イベント用のゲームオブジェクト
		/// </summary>
		public GameObject Event;
	
		/// <summary>
		/// 実行中かどうか
		/// </summary>
		private bool _IsRun;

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
			// The flag keeps the event from being sent again if the clip plays again on this
			// behaviour.
			if (!_IsRun) {
				_IsRun = true;
				Event.SendEvent();
			}
		}
	
		/// <summary>
		/// トラックが再生を停止した時に呼び出される
		/// </summary>
		public override void OnBehaviourPause(Playable playable, FrameData info)
		{
		}
	
		/// <summary>
		/// 描画直前に呼び出される
		/// </summary>
		public override void PrepareFrame(Playable playable, FrameData info)
		{
		}
	}
}
