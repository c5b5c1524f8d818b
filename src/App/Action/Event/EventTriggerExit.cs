/*
 * When an object with the configured tag leaves one of this object's 2D triggers, sends an event
 * to each target. With Once set, every Collider2D on this object is then disabled, so no later
 * exits fire.
 */
using KoganeUnityLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace LansaNo.App.Action.Event
{
    public class EventTriggerExit : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> _Target;

        [SerializeField]
        [HideInInspector]
        private string _Tag = "Player";

        [SerializeField]
        private bool Once = true;

        private void Start()
        {
            this.OnTriggerExit2DAsObservable()
                .Where(x => x.CompareTag(_Tag))
                .Subscribe(_ =>
                {
                    // Null list entries are skipped.
                    _Target.ForEach(x => x?.SendEvent());

                    if (Once == true)
                    {
                        var colls = GetComponents<Collider2D>();

                        foreach (var coll in colls)
                        {
                            coll.enabled = false;
                        }
                    }
                });
        }
    }
}
