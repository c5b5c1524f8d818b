/*
 * Keeps the bonus area's child tickets refilled over time and turns taps into gacha tickets. After
 * the Bonus scene object reports it is prepared, a first visit seeds FirstSetNum tickets, or else
 * the saved timer and per-slot flags are restored; from then on each frame checks elapsed time
 * against an interval that is swapped for the fever one in fever or VIP mode, and fills empty
 * slots. Taps add a normal ticket, sync with the server in batches or as an exchange, and may show
 * an interstitial ad, and each timer or slot change ends in a save.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using LansaNo.App.Manager;
using LansaNo.App.Network;
using LansaNo.App.Gacha;
using LansaNo.App.Scene;
using LansaNo.Ad;

namespace LansaNo.App.Bonus
{
    public class BonusTicketController : MonoBehaviour
    {
        [SerializeField]
        private Data.DataBonus _DataBonus;
        [SerializeField]
        private Data.DataSystem _DataSystem;
        [SerializeField]
        private Animator _AnimGold;
        [SerializeField]
        private Animator _AnimNormal;
        [SerializeField]
        private GameObject _EffectMove;
        [SerializeField]
        private GameObject _EffectExp;

        /// <summary>
        /// Static, so the tap count toward the next interstitial carries over between instances of
        /// this component, such as after the scene is loaded again.
        /// </summary>
        private static int _AdTicketCount = 0;

        private void Start()
        {
            var streamGenerate = new Subject<Unit>();
            var streamSave = new Subject<Unit>();
            var streamGetTicket = new Subject<Unit>();
            // Captured by the handlers below and reassigned by them, so each handler reads the
            // latest value; it only becomes meaningful once the prepared handler sets or loads it.
            var timer = new TimerUnit();
            var tickets = new List<BonusTicket>();

            var isFever = false;

            transform.GetComponentsInChildren<BonusTicket>()
                .ToList()
                .ForEach(x => 
                {
                    x.OnStreamTap().Subscribe(_ => 
                    {
                        streamGetTicket?.OnNext(Unit.Default);
                    });

                    tickets.Add(x);
                });

            var isRunning = false;
            var bonus = GameObject.FindWithTag("Bonus").GetComponent<Scene.Bonus>();
            // Only the first prepared event runs; isRunning stays false until then, so no
            // generation happens before the timer is set or loaded.
            bonus.OnStreamPrepared().Take(1).Subscribe(_ => 
            {
                if (!SaveManager.Instance.Bonus.IsBonusVisited)
                {
                    SaveManager.Instance.Bonus.IsBonusVisited = true;
                    UIManager.Instance.Show(nameof(FirstVisitedPresenter), null);

                    timer = new TimerUnit(TimeManager.Instance.NowTime);
                    Enumerable.Range(0, _DataBonus.FirstSetNum)
                                .ToList()
                                .ForEach(__ => 
                                {
                                    streamGenerate?.OnNext(Unit.Default);
                                });

                    streamSave?.OnNext(Unit.Default);
                }
                else
                {
                    timer.Load(SaveManager.Instance.Bonus.GenerationTicks);

                    // Restores tickets slot by slot in child order from the flags that streamSave
                    // writes in the same order.
                    Enumerable.Range(0, tickets.Count)
                        .Where(x => SaveManager.Instance.Bonus.IsBonusTickets[x])
                        .ToList()
                        .ForEach(x => 
                        {
                            tickets[x].Appear();
                        });
                }

                isRunning = true;
            });

            var isVip = false;
            // Each frame picks the fever interval when fever or VIP is on, and passes on only once
            // the elapsed time since timer reaches it.
            this.UpdateAsObservable()
                .Where(_ => isRunning)
                .Select(_ => isFever || isVip ? _DataBonus.IntervalGenerateFeverSec : _DataBonus.IntervalGenerateSec)
                .Where(x => TimeManager.Instance.NowTime - timer >= x)
                .Subscribe(x => 
                {
                    var span = TimeManager.Instance.NowTime - timer;

                    // Counts whole intervals elapsed, capped at the slot count: with a 60 s
                    // interval, 150 s elapsed and 5 slots, num is 2.
                    var num = Mathf.Min(Mathf.FloorToInt(span / x), tickets.Count);
                    if(num > 0)
                    {
                        Enumerable.Range(0, num)
                            .ToList()
                            .ForEach(__ => 
                            {
                                streamGenerate?.OnNext(Unit.Default);
                            });

                        if (num == tickets.Count)
                        {
                            // 要素数が満杯
                            timer = new TimerUnit(TimeManager.Instance.NowTime);
                        }
                        else
                        {
                            // Advances by whole intervals only, keeping the remainder: in the
                            // example timer moves 120 s and the 30 s left count toward the next
                            // ticket; when the cap is hit instead, the timer restarts at now and
                            // any surplus time is dropped.
                            timer += x * num;
                        }
                        // Saves even when every slot was already full and nothing appeared,
                        // because the timer still moved.
                        streamSave?.OnNext(Unit.Default);
                    }
                });

            streamGenerate.Subscribe(_ => 
            {
                // Picks a random empty slot; when every slot holds a ticket the event is ignored.
                var disableNum = tickets.Count(x => !x.IsEnable);
                if (disableNum > 0 && tickets.Count - disableNum < tickets.Count)
                {
                    var num = Utility.Utility.GetRandom(disableNum);
                    // Walks the slots skipping enabled ones and counting num down: with empty
                    // slots at positions 1, 3 and 4 and num 1, the ticket at 3 appears.
                    foreach (var t in tickets)
                    {
                        if (!t.IsEnable)
                        {
                            if (num == 0)
                            {
                                t.Appear();
                                break;
                            }

                            num--;
                        }
                    }
                }
            });

            streamGetTicket.Subscribe(_ => 
            {
                var gacha = SaveManager.Instance.Gacha;
                gacha.TicketNormalAdd++;

                // 猶予ブースト時の度重なる通常ガチャチケット取得で
                // マイナス値になった場合は補正
                gacha.TicketNormalAdd = Mathf.Max(gacha.TicketNormalAdd, 0);

                _AnimNormal.SetTrigger("IsPlay");
                // Once the normal-ticket total reaches ExchangeNormalToGoldNum, the request passes
                // the negated TicketNormalRaw with 1 as the second argument instead of sending the
                // batch below.
                if (gacha.TicketNormal >= _DataBonus.ExchangeNormalToGoldNum)
                {
                    // プライオ
                    ConnectionManager.Instance.BeginConnect();

                    var api = ApiManager.Instance.Ticket(-gacha.TicketNormalRaw, 1,
                                () =>
                                {
                                    // 大切！
                                    gacha.TicketNormalAdd = 0;
                                    SaveManager.Instance.Save();
                                });
                    ConnectionManager.Instance.Connect(api)
                        .Take(1)
                        .Subscribe(__ =>
                        {
                        },
                        () =>
                        {
                            ConnectionManager.Instance.EndConnect();

                            _EffectMove.SetActive(true);
                            // Watches the move effect's state machine and, once its Play state has
                            // run through at least once, swaps to the explosion effect and the
                            // gold animation, a single time.
                            _EffectMove.GetComponent<Animator>().GetBehaviour<ObservableStateMachineTrigger>()
                                .OnStateUpdateAsObservable()
                                .Where(x => x.StateInfo.IsName("Play"))
                                .Where(x => x.StateInfo.normalizedTime >= 1.0f)
                                .Take(1)
                                .Subscribe(__ =>
                                {
                                    _EffectMove.SetActive(false);
                                    _EffectExp.SetActive(true);
                                    _AnimGold.SetTrigger("IsPlay");

                                });
                        }).AddTo(this);

                    SoundManager.Instance.PlaySe(SoundManager.Se.BonusExchange);
                }
                else if (gacha.TicketNormalAdd >= 10)
                {
                    // プライオ
                    ConnectionManager.Instance.BeginConnect();

                    // 通常
                    var api = ApiManager.Instance.Ticket(gacha.TicketNormalAdd, 0,
                                () =>
                                {
                                    // 大切！
                                    gacha.TicketNormalAdd = 0;
                                    SaveManager.Instance.Save();
                                });
                    // Reached only when no exchange is due: taps accumulate locally and are sent
                    // together once ten are pending, and the callback zeroes the pending count and
                    // saves, as in the exchange branch.
                    ConnectionManager.Instance.Connect(api)
                        .Take(1)
                        .Subscribe(__ =>
                        {
                        },
                        () =>
                        {
                            ConnectionManager.Instance.EndConnect();
                        }).AddTo(this);

                }

                // Saves slot flags right after the tap; the tapped ticket already has IsShow
                // false, so its slot is stored as empty.
                streamSave?.OnNext(Unit.Default);

                _AdTicketCount++;
                if(_AdTicketCount >= _DataSystem.AdInterstitialBonusCount)
                {
                    // The ad waits while any ticket is still on screen, so once the count is
                    // reached it shows at the tap that clears the last visible ticket; the count
                    // keeps growing meanwhile.
                    if(!tickets.Any(x => x.IsShow))
                    {
                        AdInterstitial.Show();
                        _AdTicketCount = 0;
                    }
                }
            });

            streamSave.Subscribe(_ => 
            {
                var save = SaveManager.Instance.Bonus;
                // Saves the timer with whether each slot holds a ticket not yet tapped, in child
                // order; a tapped slot stays enabled until its effect ends.
                save.GenerationTicks = timer.Save();

                save.IsBonusTickets.Clear();
                Enumerable.Range(0, tickets.Count)
                    .ToList()
                    .ForEach(x => 
                    {
                        save.IsBonusTickets.Add(tickets[x].IsEnable && tickets[x].IsShow);
                    });

                SaveManager.Instance.Save();
            });

            bonus.OnStreamFever()
                .Subscribe(x => isFever = x);

            GameObject.FindWithTag("Vip").GetComponent<Vip>().OnStreamVip()
                        .Subscribe(x => isVip = x)
                        .AddTo(this);
        }
    }
}
