/*
 * When a stage is entered after a checkpoint, sets each listed object's active state to its
 * _Value; otherwise the scene stays as authored.
 */
using LansaNo.App.Manager;
using LansaNo.App.Scene;
using UnityEngine;
using System.Collections.Generic;

namespace LansaNo.App
{
    public class EventCheckPointSetActive : MonoBehaviour 
	{
        [SerializeField]
        private List<Target> _TargetList;
        
        [System.Serializable]
        public class Target
        {
            public GameObject _Target;
            public bool _Value;
        }

        private void Start() {
            
            // This needs an object tagged Stage with a Stage component, and a loaded save entry
            // for that stage number.
            var stageNo = GameObject.FindWithTag("Stage").GetComponent<Stage>().StageNo;
            // Only a CheckPointNo above 0 counts as having reached a checkpoint.
            var isCheck = SaveManager.Instance.Game.Stage[stageNo].CheckPointNo > 0;

            if (isCheck) {
                _TargetList.ForEach(n => {
                    n._Target?.SetActive(n._Value);
                });
            }

        }


    }
}
