using UnityEngine;
using UnityEngine.Playables;

namespace LansaNo.App.Timeline
{
	/// <summary>
	/// イベントのテキストアクション
	/// </summary>
	[System.Serializable]
	public class EventTextAsset : PlayableAsset
	{
		[SerializeField]
		private ExposedReference<GameObject> _Event = new ExposedReference<GameObject>();
		[SerializeField]
		private string _TextId;
		[SerializeField]
		private StopType _StopType;
		[SerializeField]
		private float _Speed;

		// Factory method that generates a playable based on this asset
		public override Playable CreatePlayable (PlayableGraph graph, GameObject go)
		{
			var playable = ScriptPlayable<EventText>.Create(graph);
			var behaviour = playable.GetBehaviour ();
			// The director is the one playing this timeline, on go.
			behaviour.Director = go.GetComponent<PlayableDirector>();
			behaviour.Event = _Event.Resolve(graph.GetResolver());
			behaviour.TextId = _TextId;
			behaviour.StopType = _StopType;
			behaviour.Speed = _Speed;
			return playable;
		}
	}
}
