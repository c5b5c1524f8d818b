namespace LansaNo.App.Timeline
{
	/// <summary>
	/// テキスト表示中にタイムラインを止める位置
	/// </summary>
	public enum StopType
	{
		None,
		Start,
		End,
	}
}
