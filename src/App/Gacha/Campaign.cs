/*
 * Relays server campaign data to listeners. SetData wraps each response and pushes it through the
 * Subject, and only subscribers already attached receive it.
 */
using System;
using UnityEngine;
using UniRx;

namespace LansaNo.App.Gacha
{
    /// <summary>
    /// キャンペーン情報の受け渡し.
    /// </summary>
    public class Campaign : MonoBehaviour
    {
        private Subject<CampaignData> _Stream = new Subject<CampaignData>();

        public IObservable<CampaignData> OnStream()
        {
            return _Stream;
        }

        public void SetData(Network.Api.CampaignData data)
        {
            _Stream.OnNext(new CampaignData(data));
        }
    }
}
