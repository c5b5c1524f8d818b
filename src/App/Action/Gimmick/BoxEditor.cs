/*
 * Serialized settings for one object: a type of Box or Hidden (default Hidden) and size values
 * kept from the inspector. The class declares no methods.
 */
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class BoxEditor : MonoBehaviour 
	{
        public enum Type
        {
            Box,
            Hidden
        }

        [SerializeField]
        private Type _Type = Type.Hidden;

        [SerializeField, HideInInspector]
        private int SizeX = 1;
        
        [SerializeField, HideInInspector]
        private Vector2Int Size = new Vector2Int(1, 1);

    }
}
