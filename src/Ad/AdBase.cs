/*
 * Base for the banner and rectangle kinds: each kind registers itself and loads once in Start,
 * then shows, hides or reloads through the public methods. _CurrentInstance is shared by every
 * subclass, so only one kind owns the slot at a time. Whenever a different kind takes the slot,
 * the old owner's _IsShow is cleared, then ChangeInstance and LoadAd(false) run for the new kind
 * before it is shown. _IsShow makes repeated Show or Hide calls do nothing.
 */
using System;
using LansaNo.App.Manager;
using LansaNo.Utility;
using UnityEngine;

namespace LansaNo.Ad
{
    public abstract class AdBase : MonoBehaviour 
	{
        protected abstract void SetInstance(AdBase instance);

        protected virtual void PostHideAd() {}

        protected virtual void ChangeInstance() {}

        protected abstract void ShowAd();

        protected abstract void HideAd();

        protected abstract void LoadAd(bool isSetup);

        protected abstract void CreateTexture();

        /// <summary>
        /// One slot for all AdBase kinds, not one per subclass; it is null until the first ShowBase
        /// or LoadBase.
        /// </summary>
        private static AdBase _CurrentInstance;

        protected bool _IsShow;

        protected virtual void Start() {
            // Start passes true, so subclasses can tell this setup load apart from the loads that
            // come from taking the slot.
            _IsShow = false;
            SetInstance(this);
            LoadAd(true);
            CreateTexture();
        }

        public void ShowBase() {
            // A second Show while already shown returns here without calling ShowAd again.
            if (_IsShow) return;
            
            _IsShow = true;
            if (_CurrentInstance != this) {
                // The kind that owned the slot loses its native banner, so it counts as hidden.
                if (_CurrentInstance != null) _CurrentInstance._IsShow = false;
                _CurrentInstance = this;
                ChangeInstance();
                LoadAd(false);
            }

            
            ShowAd();
        }

        public void HideBase() {
            if (!_IsShow) return;

           _IsShow = false;

            // PostHideAd runs after HideAd so subclasses can add a step once the ad is hidden.
            HideAd();
            PostHideAd();
        }

        public void LoadBase() {
            // Same slot takeover as ShowBase, but LoadAd is called below in every case, not only
            // on a switch.
            if (_CurrentInstance != this) {
                if (_CurrentInstance != null) _CurrentInstance._IsShow = false;
                _CurrentInstance = this;
                ChangeInstance();
            }

            // The ad is loaded and then hidden, and _IsShow is cleared, so the next ShowBase
            // passes its guard and displays it.
            LoadAd(false);
            HideAd();
            _IsShow = false;
        }

        protected void CreateTexture(int width, int height, Func<int, int> offset = null) {

        }
        private void CreateTexture(int x, int y, int width, int height) {

        }

        void OnGUI() {
        }
    }
}
