/*
 * Save-side step that ends the life of one gacha prize.
 */
using LansaNo.App.Manager;
using LansaNo.App.Network.Api;

namespace LansaNo.App.Gacha
{
    public static class GachaUtility
    {
        /// <summary>
        /// 景品を受け取り済みにする（未受け取りリストから外して保存）.
        /// </summary>
        public static void RegisteredGotPresent(CapsuleItem capsule)
        {
            // Every entry with the capsule's id is removed, duplicates included. An id that is not
            // in the list leaves it unchanged, and the save still runs.
            SaveManager.Instance.Gacha.NotAccepted.RemoveAll(x => x.Id == capsule.id);
            SaveManager.Instance.Save();
        }
    }
}
