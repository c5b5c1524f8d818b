/*
 * Makes an object bob and pulse forever: after a delay it moves up to the offset and scales up,
 * eases back, then starts again.
 */
using System;
using UnityEngine;

namespace LansaNo.App.Timeline
{
	/// <summary>
	/// 文章のアニメーション
	/// </summary>
	public class CharacterAnimation : MonoBehaviour
	{
		[SerializeField]
		private float _Scale = 1.1f;
		[SerializeField]
		private float _OffsetY = 0.1f;
		[SerializeField]
		private float _Sec = 0.2f;
		[SerializeField]
		private float _Delay = 0.5f;

		// Use this for initialization
		void Start ()
		{
			var anim = new System.Action(() => { });
			// anim is declared first so this lambda can pass itself to setOnComplete, which
			// restarts both tweens each cycle.
			anim = () =>
			{
		        LeanTween.moveLocalY(gameObject, _OffsetY, _Sec).setDelay(_Delay).setLoopPingPong(1);
		        LeanTween.scale(gameObject, Vector3.one * _Scale, _Sec).setDelay(_Delay).setLoopPingPong(1).setOnComplete(anim);
			};
			anim();
		}
	}
}
