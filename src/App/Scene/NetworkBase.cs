/*
 * Base class for scenes that need the server. Init starts the Run coroutine, which awaits each
 * request in order with Take(1): login, login bonus, ticket sync and campaign. It then runs the
 * subclass's StartScene and ends the connection. After that it shows the campaign, get-game and
 * login-bonus popups as needed, each awaited until closed, and finally calls PreparedScene.
 * Subclasses override StartScene for extra work inside the connection and PreparedScene for work
 * after all popups.
 */
namespace LansaNo.App.Scene
{
    using Core.UI;
    using App.Gacha;
    using Manager;
    using Network;
    using Network.Api;
    using Presenter;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Events;

    public class NetworkBase : Base
    {
        protected override void Init()
        {
            base.Init();
            StartCoroutine(Run());
        }

        protected virtual IEnumerator StartScene()
        {
            yield return null;
        }
        protected virtual void PreparedScene()
        {
        }

        private IEnumerator Run()
        {
            yield return null;
            ConnectionManager.Instance.BeginConnect();
            yield return ConnectionManager.Instance.Connect(ApiManager.Instance.Login()).Take(1).ToYieldInstruction().AddTo(this);
            // The count is read before the login bonus request, so a change made by that request
            // also triggers the login bonus popup later.
            int pre = SaveManager.Instance.LoginBonus.Count;
            yield return ConnectionManager.Instance.Connect(ApiManager.Instance.LoginBonus()).Take(1).ToYieldInstruction().AddTo(this);
            // Negative pending amounts are sent as 0; for example, -2 sends 0. The callback clears
            // a positive pending amount and saves it.
            IObservable<ApiResult> streamTicket = ApiManager.Instance.Ticket(0, Mathf.Max(SaveManager.Instance.Gacha.TicketGoldAdd, 0), delegate {
                if (SaveManager.Instance.Gacha.TicketGoldAdd > 0)
                {
                    SaveManager.Instance.Gacha.TicketGoldAdd = 0;
                    SaveManager.Instance.Save();
                }
            });
            yield return ConnectionManager.Instance.Connect(streamTicket).Take(1).ToYieldInstruction().AddTo(this);
            // Subscribes before the Campaign request, so whatever the Campaign component emits
            // from SetData during that request is caught in this local.
            App.Gacha.CampaignData getGameCampaignData = null;
            GameObject.FindWithTag("Campaign").GetComponent<Campaign>().OnStream().Subscribe(delegate (App.Gacha.CampaignData x) {
                getGameCampaignData = x;
            }).AddTo(this);
            yield return ConnectionManager.Instance.Connect(ApiManager.Instance.Campaign(delegate (Network.Api.CampaignData x) {
                GameObject.FindWithTag("Campaign").GetComponent<Campaign>().SetData(x);
            })).Take(1).ToYieldInstruction().AddTo(this);
            Debug.Log("startScene");
            // The subclass's work runs while the connection is still open, and EndConnect follows
            // only after it finishes.
            yield return StartScene();
            ConnectionManager.Instance.EndConnect();
            if ((getGameCampaignData != null) && (getGameCampaignData.Campaign != null))
            {
                bool isShow = false;
                // A campaign whose id differs from the saved one is shown once, and its id is
                // recorded. With no campaign, Campaign.Check against LimitDate decides whether to
                // show it.
                if ((getGameCampaignData.Campaign.campaign != null) && (getGameCampaignData.Campaign.campaign.campaign_id != SaveManager.Instance.Campaign.Id))
                {
                    isShow = true;
                    SaveManager.Instance.Campaign.Id = getGameCampaignData.Campaign.campaign.campaign_id;
                }
                else if ((getGameCampaignData.Campaign.campaign == null) && SaveManager.Instance.Campaign.Check(getGameCampaignData.LimitDate))
                {
                    isShow = true;
                }
                if (isShow)
                {
                    SaveManager.Instance.Save();
                    bool isNext = false;
                    PopupParam param = new PopupParam();
                    param.SetClose(delegate {
                        isNext = true;
                    });
                    UIManager.Instance.Show(nameof(CampaignPresenter), param);
                    while (!isNext)
                    {
                        yield return null;
                    }
                }
                // IsShowGameCampaign is a one-shot flag that is cleared on first use. Without a
                // campaign, the pending get-game state is cleared. With one, the popup appears
                // when platinum tickets reach the exchange count; for example, 5 tickets with
                // count 5 shows it.
                if (Config.IsShowGameCampaign)
                {
                    Config.IsShowGameCampaign = false;
                    if (getGameCampaignData.Campaign.campaign == null)
                    {
                        SaveManager.Instance.Campaign.IsNotAccepted = false;
                        SaveManager.Instance.Save();
                    }
                    else if (SaveManager.Instance.Gacha.TicketPlatinum >= getGameCampaignData.Campaign.exchange_console.count)
                    {
                        PopupParam param = new PopupParam();
                        bool isNext = false;
                        param.SetClose(delegate {
                            isNext = true;
                        });
                        UIManager.Instance.Show(nameof(GetGamePresenter), param);
                        while (!isNext)
                        {
                            yield return null;
                        }
                    }
                }
            }
            DateTime date = TimeManager.Instance.NowDateTime;
            Debug.Log($"login {date}");
            // Shows the popup when the saved bonus data accepts today's date, or when the login
            // bonus request changed the count.
            if (SaveManager.Instance.LoginBonus.Check(date) || (pre != SaveManager.Instance.LoginBonus.Count))
            {
                SaveManager.Instance.Save();
                LoginBonusPresenter.Data paramLogin = new LoginBonusPresenter.Data();
                paramLogin.Count = SaveManager.Instance.LoginBonus.Count;
                // The item list is fetched first, so the popup opens with both the count and the
                // items filled in.
                yield return ConnectionManager.Instance.Connect(ApiManager.Instance.LoginBonusList(delegate (List<LoginBonusItem> x) {
                    paramLogin.ItemList = x;
                })).Take(1).ToYieldInstruction().AddTo(this);
                bool isNext = false;
                PopupParam param = new PopupParam();
                param.SetParam(paramLogin);
                param.SetClose(delegate {
                    isNext = true;
                });
                UIManager.Instance.Show(nameof(LoginBonusPresenter), param);
                while (!isNext)
                {
                    yield return null;
                }
            }
            Debug.Log("preparedScene");
            // Runs only after every popup above has been closed.
            PreparedScene();
        }
    }
}
