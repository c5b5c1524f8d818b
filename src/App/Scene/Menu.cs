/*
 * Runs the main menu. It plays the menu BGM and wires five buttons to scene changes, all guarded
 * by one shared isTransition flag. That flag is cleared whenever SceneManager reports a change
 * back to Menu. The saved MenuProcess decides whether newly unlocked buttons are revealed with
 * their animation.
 */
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

        private void Start()
        {
            SoundManager.Instance?.PlayBgm(SoundManager.Bgm.Menu);
            // Shared by the transition closure and the reset subscription, so only one scene
            // change starts at a time.
            bool isTransition = false;
            // The first click wins, and later clicks on any button are ignored until the flag is
            // reset. The single argument is passed straight to SceneManager: false for Top and
            // Select, true for the others.
            UnityAction<Type, bool> transition = delegate (Type type, bool single) {
                if (!isTransition)
                {
                    isTransition = true;
                    SceneManager.Instance.Change(type.Name, single);
                    SoundManager.Instance?.PlaySe(SoundManager.Se.Decide);
                }
            };
            // Clears the guard when a scene change reports the name Menu, which lets the buttons
            // work again.
            SceneManager.Instance.OnChangeScene().Where(x => x.Name.Equals(nameof(Menu))).Subscribe(_ => isTransition = false).AddTo(this);
            // ThrottleFirst drops repeat clicks on the same button within 0.1 s of the first. The
            // isTransition flag covers clicks spread across different buttons.
            _BtnBack.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(delegate (Unit _) {
                transition(typeof(Top), false);
            });
            _BtnSelect.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(delegate (Unit _) {
                transition(typeof(Select), false);
            });
            _BtnGacha.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(delegate (Unit _) {
                transition(typeof(Gacha), true);
            });
            _BtnBonus.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(delegate (Unit _) {
                transition(typeof(Bonus), true);
            });
            _BtnPresent.OnClickAsObservable().ThrottleFirst(TimeSpan.FromSeconds(0.1f)).Subscribe(delegate (Unit _) {
                transition(typeof(Collection), true);
            });
            // Enables the object, its Animator and its children together, so the button appears
            // with its reveal animation.
            UnityAction<GameObject> activeGachaBonus = delegate (GameObject go) {
                go.SetActive(true);
                go.GetComponent<Animator>().enabled = true;
                go.SetActiveChild(true);
            };
            // With UnLockedGacha, only the gacha button is revealed and Bonus and Present are
            // hidden. With UnLockedBonus, both are revealed and the step moves to UnLockedAll,
            // saved at once, so the reveal runs on one visit only. Any other value leaves the
            // buttons as placed in the scene.
            switch (SaveManager.Instance.Config.MenuProcess)
            {
                case SaveManager.MenuProcessType.UnLockedGacha:
                    activeGachaBonus(_BtnGacha.gameObject);
                    _BtnBonus.gameObject.SetActive(false);
                    _BtnPresent.gameObject.SetActive(false);
                    break;
                case SaveManager.MenuProcessType.UnLockedBonus:
                    activeGachaBonus(_BtnBonus.gameObject);
                    activeGachaBonus(_BtnPresent.gameObject);
                    SaveManager.Instance.Config.MenuProcess = SaveManager.MenuProcessType.UnLockedAll;
                    SaveManager.Instance.Save();
                    break;
            }
        }
    }
}
