/*
 * Stores one chosen gimmick kind on a scene object as serialized data set in the Inspector; the
 * component has no methods, so the value does nothing by itself at runtime.
 */
using UnityEngine;

namespace LansaNo.App.Action.Gimmick
{
    public class InfoEditor : MonoBehaviour
    {
        public enum Type
        {
            Board,
            Box,
            BoxHatena,
            BoxHidden,
            BoxHiddenSkull,
            BoxNeedle,
            ClockTap,
            ClockVanilla,
            CloudNeedle,
            DeadFire,
            Door,
            EnemyFlowerMove,
            EnemyFlowerVanilla,
            EnemyGorillaVanilla,
            EnemyMissiles,
            EnemySbzFire,
            EnemySbzVanilla,
            EnemyTakoVanilla,
            EnemyTurtle,
            GimkMessageFrame1,
            Goal,
            GoalColliderOnly,
            Grass1Needle,
            HatenaSwitch,
            HatenaSwitchMove,
            HiddenGrass,
            MachineBeam,
            MessageFrame,
            Mountain01,
            Mushroom,
            Needle,
            NeedleBox,
            NeedleHidden,
            PipeVanilla,
            PipeWarp,
            PlayerDummy,
            SavePoint,
            Spring,
            Star,
            VehicleCloud,
            Water,
            WindowVanilla,
            Yashi,
        }

        /// <summary>
        /// Saved with the scene or prefab; an unset field is 0, which is the first member, Board,
        /// so reordering the members would change which kind existing objects hold.
        /// </summary>
        [SerializeField]
        private Type _Type;
    }
}
