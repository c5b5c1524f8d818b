using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using LansaNo.App.Manager;
using UniRx;
using UniRx.Triggers;

namespace LansaNo.App.Scene
{
	/// <summary>
	/// ステージ
	/// </summary>
	public class Stage : Base
	{
		/// <summary>
		/// ステージシーンプレフィックス
		/// </summary>
		private const string Prefix = "Stage";
	
		/// <summary>
		/// ゲームレベルのタイプ
		/// </summary>
		public enum Level
		{
			/// <summary>
			/// 簡単
			/// </summary>
			EASY = 1,
			/// <summary>
			/// 普通
			/// </summary>
			NORMAL = 2,
			/// <summary>
			/// 難しい
			/// </summary>
			HARD = 3,
			/// <summary>
			/// デバッグ用
			/// </summary>
			DEBUG = 100,
		}
	
		/// <summary>
		/// ゲームステージ番号
		/// </summary>
		public int StageNo { get; set; } = 1;
		/// <summary>
		/// ゲーム操作を不可にする
		/// </summary>
		public bool IsDisableControl { get; set; }
		/// <summary>
		/// HUDのタップ判定
		/// </summary>
		public bool IsTapHud { get; set; }
	
		/// <summary>
		/// ゲームレベルのタイプ
		/// </summary>
		public Level LevelType { get; private set; }
		public int LevelNo { get; private set; }
	
		protected override void Init()
		{
			// ステージ番号取得
			var sceneName = gameObject.scene.name;
			if (sceneName.StartsWith(Prefix))
			{
				// A scene named "Stage12" gives stage 12; the rest of the name must be digits, or
				// Convert throws.
				StageNo = Convert.ToInt32(sceneName.Substring(Prefix.Length));
			}
	
			// 登場ステージ情報を更新
			var data = DataStageManager.Instance._DataStage;
			// FindIndex returns -1 when the stage is not in the order list, and the next line then
			// throws.
			var index = data.Order.FindIndex(x => x.StageNo.Equals(StageNo));
			LevelType = data.Order[index].Level;
			LevelNo = data.Order[index].LevelNo;
	
			// Only the first entry to a stage is saved, so the save file is written only once per
			// stage.
			if (!SaveManager.Instance.Game.Stage[StageNo].IsEnter)
			{
				SaveManager.Instance.Game.Stage[StageNo].IsEnter = true;
				SaveManager.Instance.Save();
			}
	
			// HUDタップ判定用処理を毎フレームの最後に実行
			this
				.LateUpdateAsObservable()
				.Subscribe(_ => IsTapHud = false);
	
			// フレームレートを上げる
			Application.targetFrameRate = 60;
			// The frame rate stays at 60 only while this stage object lives and drops back to 30
			// when it is destroyed.
			this
				.OnDestroyAsObservable()
				.Subscribe(_ =>
				{
					Application.targetFrameRate = 30;
				});
	
			Ad.AdRectangle.Hide();
		}
	}
}
