/*
 * Plays BGM and sound effects through two AudioSources, picking a clip by casting the Bgm or Se
 * value to an index into the matching array. BGM mute combines the user mute with the voice flag,
 * so both IsPlayingVoice and SoundMute recompute it from the two values. Effect mute follows the
 * user mute only.
 */
using UnityEngine;

namespace LansaNo.App.Manager
{
    /// <summary>
    /// サウンド管理. Clips are indexed by the enums.
    /// </summary>
    public class SoundManager : LansaNo.Core.Singleton<SoundManager>
    {
        public enum Se
        {
            Jump,
            GetMushroom,
            EnterPipe,
            BonusTicket,
            BonusExchange,
            Decide,
        }

        public enum Bgm
        {
            Top,
            Menu,
        }

        [SerializeField]
        private AudioSource _BgmSource;
        [SerializeField]
        private AudioSource _SeSource;
        [SerializeField]
        private AudioClip[] _BgmClips;
        [SerializeField]
        private AudioClip[] _SeClips;

        /// <summary>
        /// True while a voice plays. Kept separately so SoundMute can restore the BGM mute
        /// correctly.
        /// </summary>
        private bool _IsPlayingVoice;

        /// <summary>
        /// The BGM last asked for.
        /// </summary>
        public Bgm? CurrentBgm { get; private set; }

        public bool Mute { get; private set; }

        /// <summary>
        /// The BGM is silent while a voice plays.
        /// </summary>
        public bool IsPlayingVoice
        {
            get { return _IsPlayingVoice; }
            set
            {
                _IsPlayingVoice = value;
                _BgmSource.mute = Mute || value;
            }
        }

        /// <summary>
        /// The BGM already playing goes on without restarting.
        /// </summary>
        public void PlayBgm(Bgm bgm, float volume = 1f)
        {
            _BgmSource.volume = volume;
            // Calling PlayBgm(Menu) while Menu is playing only changes the volume. If Menu is
            // paused, isPlaying is false, so the clip restarts from the beginning.
            if (CurrentBgm == bgm && _BgmSource.isPlaying)
            {
                return;
            }
            CurrentBgm = bgm;
            // Top is 0 and Menu is 1, so _BgmClips needs at least two entries.
            _BgmSource.clip = _BgmClips[(int)bgm];
            _BgmSource.Play();
        }

        public void PauseBgm()
        {
            _BgmSource.Pause();
        }

        public void ResumeBgm()
        {
            _BgmSource.UnPause();
        }

        public void PlaySe(Se se)
        {
            // PlayOneShot lets effects overlap on the one source.
            _SeSource.PlayOneShot(_SeClips[(int)se]);
        }

        /// <summary>
        /// ミュート切り替え.
        /// </summary>
        public void SoundMute()
        {
            Mute = !Mute;
            // If the user unmutes while a voice plays, the BGM stays silent.
            _BgmSource.mute = Mute || _IsPlayingVoice;
            _SeSource.mute = Mute;
        }
    }
}
