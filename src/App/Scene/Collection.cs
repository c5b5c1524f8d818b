/*
 * Collection scene: on start, it requests the present list once and instantiates one item prefab
 * per present under _Content, giving each item its present.
 */
namespace LansaNo.App.Scene
{
    using Network;
    using System.Collections;
    using UniRx;
    using UnityEngine;

    /// <summary>
    /// コレクション. Each present from the server becomes an item under _Content.
    /// </summary>
    public class Collection : NetworkBase
    {
        [SerializeField]
        private GameObject _PrefabItem;
        [SerializeField]
        private Transform _Content;

        protected override IEnumerator StartScene()
        {
            // Scene start waits only for the first response; AddTo ends the wait if this object is
            // destroyed.
            yield return ConnectionManager.Instance.Connect(ApiManager.Instance.Collection(presents =>
            {
                presents.ForEach(x => Instantiate(_PrefabItem, _Content).GetComponent<App.Collection.CollectionItem>().Item = x);
            })).Take(1).ToYieldInstruction().AddTo(this);
        }
    }
}
