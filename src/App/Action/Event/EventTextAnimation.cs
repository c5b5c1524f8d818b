/*
 * Reveals a TextMesh's text a few characters at a time once a message starts it, then forwards the
 * event onward. Start saves the full text, clears the mesh and sets up two per-frame streams that
 * share the timer and isFinish locals. The play stream grows the shown prefix until the text is
 * complete, and then the next stream waits for a tap release off the HUD, or auto mode, before
 * sending to _GameObject.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using LansaNo.App.Action;
using LansaNo.App.Scene;

namespace LansaNo.App.Action.Event
{
    public class EventTextAnimation : MonoBehaviour, IReceiveMessage
    {
        [SerializeField]
        private GameObject _GameObject;

        [SerializeField] private float _Speed = 10f;
        [SerializeField] private bool _IsAuto = false;
        /// <summary>
        /// Both update streams stay idle until OnReceive sets this.
        /// </summary>
        private bool _IsRunning = false;

        private void Start()
        {
            var timer = 0f;
            var tm = GetComponent<TextMesh>();
            var message = tm.text;
            var isFinish = false;

            var stage = GameObject.FindWithTag( Tag.Stage ).GetComponent<Stage>();
            tm.text = string.Empty;

            System.IDisposable disposableNext = null;
            disposableNext = this.UpdateAsObservable().Where( _ => _IsRunning )
                .Where( _ => isFinish )
                .Where( _ => !stage.IsTapHud )
                .Where( _ => Input.GetMouseButtonUp( 0 ) || _IsAuto )
                .Subscribe( _ =>
                {
                    // 次が指定されていなければ送らない
                    _GameObject?.SendEvent();
                    // Disposing after the first send makes the forward happen only once.
                    disposableNext.Dispose();
                } );

            // 再生
            System.IDisposable disposablePlay = null;
            disposablePlay = this.UpdateAsObservable().Where( _ => _IsRunning )
                .Where( _ => Time.timeScale > 0f )
                .Where( _ => !isFinish )
                .Where( _ => !string.IsNullOrEmpty( message ) )
                .Subscribe( _ =>
                {
                    // タップしている間すべて表示
                    if( timer > 0f && Input.GetMouseButtonUp( 0 ) && !stage.IsTapHud ) timer = message.Length;

                    // _Speed is in characters per second; at the default 10 and 60 fps, each frame
                    // adds about 0.17.
                    timer += Time.deltaTime * _Speed;

                    // 最大値制限
                    var t = Mathf.CeilToInt( timer );
                    // At full length, clamp, mark finished and stop this stream, which lets the
                    // next stream react.
                    if( t >= message.Length )
                    {
                        t = message.Length;
                        isFinish = true;
                        disposablePlay.Dispose();
                    }

                    var str = message.Substring( 0, t );

                    // タグが含まれていたら表示しない
                    var tagIndex = str.LastIndexOf( "<" );
                    // A prefix ending in '<' is pushed past the '>' of the following "</" tag; for
                    // "a<b>x</b>" at "a<", timer becomes 9 and the whole string shows.
                    if( tagIndex >= 0 && tagIndex == str.Length - 1 )
                    {
                        tagIndex = message.IndexOf( "</" , tagIndex + 1 );
                        tagIndex = message.IndexOf( ">", tagIndex + 1 );
                        timer = tagIndex + 1;
                        str = message.Substring( 0, (int)timer );
                    }

                    // 改行コードを考慮した全角制御
                    var sb = new System.Text.StringBuilder();
                    var encoding = System.Text.Encoding.UTF8;
                    // Unrevealed characters are padded: newlines are kept, and multi-byte UTF-8
                    // characters become full-width spaces while the rest become plain spaces,
                    // keeping the final layout.
                    for( int i = str.Length; i < message.Length; i++ )
                    {
                        if( message[i] == '\n' ) sb.Append( message[i] );
                        else if( encoding.GetByteCount( message[i].ToString() ) > 1 ) sb.Append( "　" );
                        else sb.Append( " " );
                    }
                    str += sb.ToString();

                    tm.text = str;
                } );
        }

        void IReceiveMessage.OnReceive()
        {
            _IsRunning = true;
            // Direct children with their own EventTextAnimation are started through SendEvent.
            foreach( Transform t in transform )
            {
                var eventTextAnimation = t.GetComponent<EventTextAnimation>();
                if( eventTextAnimation == null ) continue;

                var go = eventTextAnimation.gameObject;
                if( go == null ) continue;
                go.SendEvent();
            }
        }
    }
}
