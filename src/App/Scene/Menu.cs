namespace LansaNo.App.Scene
{
    using Core;
    using Core.UI;
    using Manager;
    using System;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>
    /// Main menu; buttons unlock step by step as MenuProcess moves forward.
    /// </summary>
    public class Menu : Base
    {
        [SerializeField]
        private Button _BtnBack;
        [SerializeField]
        private Button _BtnSelect;
        [SerializeField]
        private Button _BtnGacha;
        [SerializeField]
        private Button _BtnBonus;
        [SerializeField]
        private Button _BtnPresent;

        public Menu()
        {
        }

        private void Start()
        {
            SoundManager.Instance?.PlayBgm(SoundManager.Bgm.Menu, 1f);
            // Guards against two scene changes started from taps on different buttons.
            bool isTransition = false;
            UnityAction<Type, bool> transition = delegate (Type type, bool single) {
                if (!isTransition)
                {
                    isTransition = true;
                    SceneManager.Instance.Change(type.Name, single, null);
                    SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                }
            };
            // The guard is cleared only when Menu becomes the current scene again, so additive
            // scenes opened from here block further taps until return.
            SceneManager.Instance.OnChangeScene().Where(x => x.Name.Equals(nameof(Menu))).Subscribe((SceneParam _) => isTransition = false).AddTo(this);
            (from _ in this._BtnBack.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f))
             select _).Subscribe(delegate (Unit _) {
                transition.Invoke(typeof(Top), false);
            });
            (from _ in this._BtnSelect.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f))
             select _).Subscribe(delegate (Unit _) {
                transition.Invoke(typeof(Select), false);
            });
            (from _ in this._BtnGacha.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f))
             select _).Subscribe(delegate (Unit _) {
                transition.Invoke(typeof(Gacha), true);
            });
            (from _ in this._BtnBonus.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f))
             select _).Subscribe(delegate (Unit _) {
                transition.Invoke(typeof(Bonus), true);
            });
            (from _ in this._BtnPresent.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f))
             select _).Subscribe(delegate (Unit _) {
                transition.Invoke(typeof(Collection), true);
            });
            // Turning the Animator on plays the unlock animation of the revealed button.
            UnityAction<GameObject> activeGachaBonus = delegate (GameObject go) {
                go.SetActive(true);
                go.GetComponent<Animator>().enabled = true;
                go.SetActiveChild(true);
            };
            // Other states leave the buttons as laid out in the scene.
            switch (SaveManager.Instance.Config.MenuProcess)
            {
                case SaveManager.MenuProcessType.UnLockedGacha:
                    activeGachaBonus(this._BtnGacha.gameObject);
                    this._BtnBonus.gameObject.SetActive(false);
                    this._BtnPresent.gameObject.SetActive(false);
                    break;
                case SaveManager.MenuProcessType.UnLockedBonus:
                    activeGachaBonus(this._BtnBonus.gameObject);
                    activeGachaBonus(this._BtnPresent.gameObject);
                    // Advanced and saved right away so the unlock animation plays only once.
                    SaveManager.Instance.Config.MenuProcess = SaveManager.MenuProcessType.UnLockedAll;
                    SaveManager.Instance.Save();
                    break;
            }
        }
    }
}
