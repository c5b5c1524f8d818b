// Stand-in for UnityEngine's audio (Unity engine): nothing sounds; an AudioSource is playing
// until its clip's (or a one-shot's) length has passed in engine time.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Seconds; the host sets it.</summary>
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        private bool _Playing, _Paused;
        private float _Time, _OneShot;

        public AudioClip clip;
        public float volume = 1f;
        public bool mute;
        public bool loop;

        public bool isPlaying => (_Playing && !_Paused) || _OneShot > 0f;

        public void Play()
        {
            _Time = 0f;
            _Paused = false;
            _Playing = clip != null;
        }

        /// <summary>Plays the clip over this source's own clip; the source is playing until it ends.</summary>
        public void PlayOneShot(AudioClip oneShot) => _OneShot = Mathf.Max(_OneShot, oneShot != null ? oneShot.length : 0f);

        public void Pause() => _Paused = true;
        public void UnPause() => _Paused = false;

        public void Stop()
        {
            _Playing = false;
            _OneShot = 0f;
        }

        private void OnDisable() => Stop();

        private void Update()
        {
            _OneShot -= Time.deltaTime;
            if (!_Playing || _Paused) return;
            _Time += Time.deltaTime;
            if (_Time < clip.length) return;
            if (loop && clip.length > 0f) _Time %= clip.length;
            else _Playing = false;
        }
    }
}
