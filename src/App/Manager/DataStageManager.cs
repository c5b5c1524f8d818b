using LansaNo.Data;

namespace LansaNo.App.Manager
{
    /// <summary>
    /// ステージデータ (the asset is set in the scene).
    /// </summary>
    public class DataStageManager : LansaNo.Core.Singleton<DataStageManager>
    {
        public DataStage _DataStage;
    }
}
