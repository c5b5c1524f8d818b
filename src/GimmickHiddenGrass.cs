/*
 * Hides the player in grass. While the player is inside the grass sprite's circle trigger, the
 * player's sprite is drawn on the grass's sorting layer one order below it. On exit, the original
 * layer and order are restored. Awake finds the player and the child named Sprite with its
 * collider, and Start tags both this object and that child.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using LansaNo.App.Action.Player;

public class GimmickHiddenGrass : MonoBehaviour
{
    private Player _Player;
    private SpriteRenderer _SpriteRenderer;
    private CircleCollider2D _CircleCollider2D;

    private const string TagName = "HiddenGrass";

    private void Awake()
    {
        _Player = GameObject.FindWithTag("Player")
            .GetComponent<Player>();

        _SpriteRenderer = transform
            .Find("Sprite")
            .GetComponent<SpriteRenderer>();

        _CircleCollider2D = _SpriteRenderer
            .GetComponent<CircleCollider2D>();
    }

    private void Start()
    {
        // 自身と子供タグ付け
        tag = TagName;
        _SpriteRenderer.tag = TagName;

        // 現在のプレイヤー描画順を保持
        var sr = _Player
            .GetComponentInChildren<SpriteRenderer>();

        var sortingLayerName = sr.sortingLayerName;
        // These values are captured once in Start. Any layer or order the player's sprite gets
        // later is therefore overwritten by these saved values on exit.
        var sortingOrder = sr.sortingOrder;

        // 接触したら、プレイヤーの描画順を変更
        _CircleCollider2D
            .OnTriggerEnter2DAsObservable()
            .Where(collision => collision.CompareTag("Player"))
            .Subscribe(x =>
            {
                // プレイヤー表示を隠蔽用の下に
                sr.sortingLayerName = _SpriteRenderer.sortingLayerName;
                // For example, grass at order 5 puts the player at order 4 on the same layer,
                // behind the grass.
                sr.sortingOrder = _SpriteRenderer.sortingOrder - 1;
            });

        _CircleCollider2D
            .OnTriggerExit2DAsObservable()
            .Where(collision => collision.CompareTag("Player"))
            .Subscribe(x =>
            {
                // プレイヤーの描画順を元に戻し
                sr.sortingLayerName = sortingLayerName;
                sr.sortingOrder = sortingOrder;
            });
    }
}
