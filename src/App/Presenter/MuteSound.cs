/*
 * Toggles the sound mute from a button and keeps the child Image's sprite in step: _Sprite[1]
 * while muted, _Sprite[0] otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using LansaNo.App.Manager;

namespace LansaNo.App.Presenter
{
    public class MuteSound : MonoBehaviour
    {
        public Sprite[] _Sprite;

        private void Start()
        {
            var button = GetComponent<Button>();
            var buttonImage = button.transform.Find("Image")
                                .GetComponent<Image>();

            System.Action mute = () => 
            {
                buttonImage.sprite = SoundManager.Instance.Mute ? _Sprite[1] : _Sprite[0];
            };
            // Applied once at start so the icon matches the current mute state before any click.
            mute();

            button.OnClickAsObservable().Subscribe(x => 
            {
                SoundManager.Instance.SoundMute();

                mute();
            });
        }
    }
}
