using IgaworksUnityAOS;
using LansaNo.App.Scene;

public class Sdk
{
	/// <summary>
	/// Adbrix Sdk
	/// </summary>
	public class Adbrix
	{
		/// <summary>
		/// イベント種別
		/// </summary>
		public enum Type
		{
			/// <summary>
			/// ステージ選択
			/// </summary>
			Select = 0,
			/// <summary>
			/// ヒント１
			/// </summary>
			Hint1 = 1,
			/// <summary>
			/// ヒント２
			/// </summary>
			Hint2 = 2,
			/// <summary>
			/// ヒント３
			/// </summary>
			Hint3 = 3,
			/// <summary>
			/// ヒント４
			/// </summary>
			Hint4 = 4,
			/// <summary>
			/// ヒント５
			/// </summary>
			Hint5 = 5,
			/// <summary>
			/// ヒント６
			/// </summary>
			Hint6 = 6,
			/// <summary>
			/// ヒント７
			/// </summary>
			Hint7 = 7,
			/// <summary>
			/// やり直し
			/// </summary>
			Retry = 8,
			/// <summary>
			/// クリア到達
			/// </summary>
			Clear = 9,
		}
	
		/// <summary>
		/// イベント名を取得
		/// </summary>
		/// <returns></returns>
		private static string EventName(Type type, Stage.Level level, int no)
		{
			// Every level except EASY and NORMAL, including HARD and DEBUG, maps to "7".
			var levelText = level == Stage.Level.EASY ? "3" : level == Stage.Level.NORMAL ? "5" : "7";
			// Stage numbers are padded to three digits: 5 becomes "005", 42 becomes "042" and 123
			// stays "123".
			var noText = no >= 100 ? $"{no}" : no < 100 && no >= 10 ? $"0{no}" : $"00{no}";
			var typeText = $"{(int)type}";
			// For example, Retry on NORMAL stage 7 gives "5-007-8".
			return levelText + "-" + noText + "-" + typeText;
		}
	
		/// <summary>
		/// 初回達成
		/// </summary>
		public static void FirstTimeExperience(Type type, Stage.Level level, int no)
		{
			IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(EventName(type, level, no));
		}
	
		/// <summary>
		/// 復帰達成
		/// </summary>
		public static void Retention(Type type, Stage.Level level, int no)
		{
			IgaworksUnityPluginAOS.Adbrix.retention(EventName(type, level, no));
		}
	
		/// <summary>
		/// 初回達成
		/// </summary>
		public static void FirstTimeExperience(string name)
		{
			IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(name);
		}
	
		/// <summary>
		/// 復帰達成
		/// </summary>
		public static void Retention(string name)
		{
			IgaworksUnityPluginAOS.Adbrix.retention(name);
		}
	}
}
