namespace LansaNo.App
{
	/// <summary>
	/// ソートオーダーのレイヤー
	/// </summary>
	public class Sorting
	{
		/// <summary>
		/// 背景
		/// </summary>
		public const string Bg = "Bg";
	
		/// <summary>
		/// デフォルト
		/// </summary>
		public const string Default = "Default";
	
		/// <summary>
		/// キャラクター
		/// </summary>
		public const string Character = "Character";
	
		/// <summary>
		/// 前面
		/// </summary>
		public const string Front = "Front";

		/// <summary>
		/// エフェクト
		/// </summary>
		public const string Effect = "Effect";
	
		/// <summary>
		/// UI
		/// </summary>
		public const string UI = "UI";
	}
	
	/// <summary>
	/// タグ
	/// </summary>
	public static class Tag
	{
		/// <summary>
		/// 未登録
		/// </summary>
		public const string Unknown = "Untagged";
		/// <summary>
		/// カメラタグ
		/// </summary>
		public const string Camera = "MainCamera";
		/// <summary>
		/// 地形
		/// </summary>
		public const string Ground = "Ground";
		/// <summary>
		/// 乗り物
		/// </summary>
		public const string Vehicle = "Vehicle";
	    /// <summary>
	    /// ギミック
	    /// </summary>
	    public const string Gimmick = "Gimmick";
		/// <summary>
		/// 死亡判定
		/// </summary>
		public const string Dead = "Dead";
		/// <summary>
		/// ゴール
		/// </summary>
		public const string Goal = "Goal";
		/// <summary>
		/// 隠れ
		/// </summary>
		public const string Hide = "Hide";
	    /// <summary>
	    /// キノコ
	    /// </summary>
	    public const string Mushroom = "Mushroom";
	    /// <summary>
	    /// 装置
	    /// </summary>
	    public const string Machine = "Machine";
	    /// <summary>
	    /// ステージ
	    /// </summary>
	    public const string Stage = "Stage";
		/// <summary>
		/// プレイヤー
		/// </summary>
		public const string Player = "Player";
		/// <summary>
		/// プレイヤー代用
		/// </summary>
		public const string PlayerDummy = "PlayerDummy";
		/// <summary>
		/// ガチャ
		/// </summary>
		public const string Gacha = "Gacha";
	    /// <summary>
	    /// ボーナス
	    /// </summary>
	    public const string Bonus = "Bonus";
	    /// <summary>
	    /// コレクション
	    /// </summary>
	    public const string Collection = "Collection";
	    /// <summary>
	    /// VIP特典
	    /// </summary>
	    public const string Vip = "Vip";
		/// <summary>
		/// ガチャキャンペーン
		/// </summary>
		public const string Campaign = "Campaign";
		/// <summary>
		/// 動画共有
		/// </summary>
		public const string Share = "Share";
	
		/// <summary>
		/// Topシーンのタグ
		/// </summary>
		public class Top
		{
			/// <summary>
			/// プレフィックス
			/// </summary>
			private const string Prefix = "Top/";
			/// <summary>
			/// ロゴ
			/// </summary>
			public const string Logo = Prefix + "Logo";
		}
	
		/// <summary>
		/// Cnavasエリアのタグ
		/// </summary>
		public class Canvas
		{
			/// <summary>
			/// プレフィックス
			/// </summary>
			private const string Prefix = "Canvas/";
			/// <summary>
			/// ルート
			/// </summary>
			public const string Root = Prefix + "Root";
			/// <summary>
			/// HUD
			/// </summary>
			public const string Hud = Prefix + "Hud";
		}

		/// <summary>
		/// GameClearエリアのタグ
		/// </summary>
		public class GameClear
		{
			/// <summary>
			/// プレフィックス
			/// </summary>
			private const string Prefix = "GameClear/";
			/// <summary>
			/// ルート
			/// </summary>
			public const string Root = Prefix + "Root";
			/// <summary>
			/// 戻る
			/// </summary>
			public const string Back = Prefix + "Back";
			/// <summary>
			/// 次のステージ
			/// </summary>
			public const string Next = Prefix + "Next";
			/// <summary>
			/// TwitterAPI
			/// </summary>
			public const string Twitter = Prefix + "Twitter";
		}
	
		/// <summary>
		/// GameOverエリアのタグ
		/// </summary>
		public class GameOver
		{
			/// <summary>
			/// プレフィックス
			/// </summary>
			private const string Prefix = "GameOver/";
			/// <summary>
			/// ルート
			/// </summary>
			public const string Root = Prefix + "Root";
		}
	}
}
