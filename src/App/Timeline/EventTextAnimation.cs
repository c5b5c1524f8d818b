using UnityEngine;
using UnityEngine.Events;
using LansaNo.App.Manager;
using System.Text;
using UniRx;
using UniRx.Triggers;

namespace LansaNo.App.Timeline
{
	/// <summary>
	/// 文章のアニメーション
	/// </summary>
	public class EventTextAnimation : MonoBehaviour
	{
		/// <summary>
		/// 矢印
		/// </summary>
		[SerializeField]
		private GameObject _Arrow;

		/// <summary>
		/// 実行
		/// </summary>
		public void Run(string message, float speed, UnityAction cb)
		{
			var timer = 0f;
			var textMesh = GetComponent<TextMesh>();
			var isFinish = false;
			textMesh.text = string.Empty;
			_Arrow.SetActive(false);

			// 終了で閉じます
			System.IDisposable disposableClose = null;
			disposableClose = this
				.UpdateAsObservable()
				.Where(_ => isFinish)
				.Where(_ => Input.GetMouseButtonUp(0))
				.Subscribe(_ =>
				{
					// The callback runs only after all the text is shown and the mouse button or
					// tap is then released.
					cb?.Invoke();
					disposableClose.Dispose();
				});

			// 文章表示
			System.IDisposable disposableShow = null;
			disposableShow = this
				.UpdateAsObservable()
				.Where(_ => Time.timeScale > 0f)
				.Where(_ => !isFinish)
				.Where(_ => !string.IsNullOrEmpty(message))
				.Subscribe(_ => 
				{
					// 未完表示かつタップされた場合、全文を表示
					if (timer > 0f && Input.GetMouseButtonUp(0)) {
						timer = message.Length;
					}
					// Speed is in characters per second; at speed 20, after 0.1 s the first 2
					// characters show.
					timer += Time.deltaTime * speed;
					var displayMessageSize = Mathf.CeilToInt(timer);
					if (displayMessageSize >= message.Length) {
						displayMessageSize = message.Length;
						isFinish = true;
						disposableShow.Dispose();
						_Arrow.SetActive(true);
					}
					var displayMessage = message.Substring(0, displayMessageSize);
					
					// タグの途中であるか判定し、途中の場合は、途中までを表示してあとはタグを埋める
					var lastOpen = displayMessage.LastIndexOf("<");
					// When the last visible character opens a tag, the display jumps to the end of
					// the closing tag so that no half-written markup is shown; a '<' with no closing
					// tag after it is plain text.
					if (lastOpen >= 0 && (lastOpen == displayMessage.Length - 1) && message.IndexOf("</", lastOpen + 1) >= 0) {
						lastOpen = message.IndexOf("</", lastOpen + 1);	// タグの終了時置を検索
						lastOpen = message.IndexOf(">", lastOpen + 1);		// タグの終了位置を検索
						timer = lastOpen + 1;					// 終端まで到達した状態にする
						displayMessage = message.Substring(0, (int)timer);
					}
					
					// サイズをあわせるために残りの文字数分スペースを足す
					var space = new StringBuilder();
					var encoding = System.Text.Encoding.UTF8;
					for (var i = displayMessage.Length; i < message.Length; i++) {
						// 改行文字は付加する
						if (message[i] == '\n') {
							space.Append(message[i]);
							continue;
						}
						// UTF8の文字列で１バイトより大きければ全角とみなし２つ付加、違えば１つ付加とする
						if (encoding.GetByteCount(message[i].ToString()) > 1) {
							space.Append("　");
						} else {
							space.Append(" ");
						}
					}
					displayMessage += space.ToString();
					
					textMesh.text = displayMessage;
				});
		}
	}
}
