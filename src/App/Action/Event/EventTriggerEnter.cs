/*
 * When an object with the configured tag enters one of this object's 2D triggers, sends an event
 * to each target. With Once set, every Collider2D on this object is then disabled, so later
 * entries raise no further events.
 */
using KoganeUnityLib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace LansaNo.App.Action.Event
{
    public class EventTriggerEnter : MonoBehaviour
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
            this.OnTriggerEnter2DAsObservable()
                .Where(x => x.CompareTag(_Tag))
                .Subscribe(_ =>
                {                   
                    // Null entries are skipped by the null-conditional call.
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
