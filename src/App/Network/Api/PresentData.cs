/*
 * Serializable data holders for a list of presents and for a gacha result, which carries the three
 * ticket counts and the drawn capsules; each capsule can also hold a prize item attached after
 * loading.
 */
using System;
using System.Collections.Generic;

namespace LansaNo.App.Network.Api
{
    /// <summary>
    /// プレゼントボックス (コレクション).
    /// </summary>
    [Serializable]
    public class PresentData
    {
        public List<PresentItem> presents;
    }

    [Serializable]
    public class PresentItem
    {
        public string code;
        public string name;
        public bool got_it;
        public bool empty;

        //  グッズ (code "goods_…").
        public bool IsGoods
        {
            // A null code throws here; "goods_a" matches, but "goods" alone does not.
            get { return code.StartsWith("goods_"); }
        }

        //  ボイス付き (code "voice…").
        public bool IsVoice
        {
            // The prefix has no underscore, so "voice1" and "voice_a" both match.
            get { return code.StartsWith("voice"); }
        }
    }

    /// <summary>
    /// ガチャ結果.
    /// </summary>
    [Serializable]
    public class CapsuleData
    {
        public int NormalTicketNum;
        public int GoldTicketNum;
        public int GameTicketNum;
        public List<CapsuleItem> capsules;
    }

    [Serializable]
    public class CapsuleItem
    {
        public int id;
        public string code;
        public string name;

        //  受け取り期限.
        public string limit_date;

        //  読み込んだ景品.
        public LansaNo.App.Collection.PrefabCollectionItem Item { get; set; }
    }
}
