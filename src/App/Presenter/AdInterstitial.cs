/*
 * Counts game overs in the saved ad data and shows an interstitial ad every
 * _DataSystem.AdInterstitialInterval game overs, as long as Ad.PopupCount isn't zero.
 */
using UnityEngine;
using LansaNo.App.Manager;
using LansaNo.Ad;
using LansaNo.Data;
using UniRx;

namespace LansaNo.App.Presenter
{
    /// <summary>
    /// インタースティシャル広告.
    /// </summary>
    public class AdInterstitial : MonoBehaviour
    {
        //  DataSystem.
        [SerializeField] private DataSystem _DataSystem = null;

        //-------------------------------------------

        // Use this for initialization
        private void Start()
        {
            //  ゲームオーバーになった場合.
            GameController.Instance.StreamStatus.Where(x => x == GameStatus.GameOver)
                .Subscribe(_ =>
                {
                    // Example with an interval of 3: the first two game overs only raise
                    // InterstitialCount to 1 and 2, and the third reaches 3, resets it to 0 and
                    // shows the ad. With PopupCount at 0 the count just keeps rising.
                    var save_data = SaveManager.Instance;

                    //  広告表示管理回数をインクリメントする.
                    save_data.Ad.InterstitialCount++;

                    //  広告を表示するタイミングの場合.
                    if( 0 != save_data.Ad.PopupCount &&
                        save_data.Ad.InterstitialCount >= _DataSystem.AdInterstitialInterval)
                    {
                        //  広告表示管理回数を初期化する.
                        save_data.Ad.InterstitialCount = 0;

                        // Save runs only on this path, before the ad is shown.
                        save_data.Save();

                        LansaNo.Ad.AdInterstitial.Show();
                    }
                })
                .AddTo(this);
        }
    }
}
