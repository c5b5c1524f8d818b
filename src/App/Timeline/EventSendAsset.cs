using UnityEngine;
using UnityEngine.Playables;

namespace LansaNo.App.Timeline
{
	/// <summary>
	/// イベントを送信
	/// </summary>
	[System.Serializable]
	public class EventSendAsset : PlayableAsset
	{
		[SerializeField]
		private ExposedReference<GameObject> _Event = new ExposedReference<GameObject>();

		// Factory method that generates a playable based on this asset
		public override Playable CreatePlayable (PlayableGraph graph, GameObject go)
		{
			var playable = ScriptPlayable<EventSend>.Create(graph);
			var behaviour = playable.GetBehaviour ();
			// The reference is resolved against the graph, so the GameObject comes from the
			// director's bindings.
			behaviour.Event = _Event.Resolve(graph.GetResolver());
			return playable;
		}
	}
}
