/*
 * Sends HTTP requests to the game server and hands each response, as one ApiResult, to the
 * callback once. Public calls build a path and go through Get, which uses a query string, or Post,
 * which sends form fields. Both start the Send coroutine on this component. Send passes the
 * response headers to TimeManager, classifies the status, then calls back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace LansaNo.App.Network.Api
{
    /// <summary>
    /// サーバーAPI. Each call runs one request and calls back once with its result.
    /// </summary>
    public class Api : MonoBehaviour
    {
        //  通信先サーバーアドレス.
        [SerializeField] private string _Url = Define.UrlServer;

        //  タイムアウト秒.
        [SerializeField] private int _Timeout = 10;

        /// <summary>
        /// Requests started after a change use the new address.
        /// </summary>
        public string Url
        {
            get { return _Url; }
            set { _Url = value; }
        }

        /// <summary>
        /// ログイン. Registers the guid and answers its user id.
        /// </summary>
        public void Login(string guid, UnityAction<ApiResult> cb)
        {
            Post("login", cb, "guid", guid);
        }

        public void Ticket(string userId, int normal, int gold, UnityAction<ApiResult> cb)
        {
            Post("tickets", cb, "user_id", userId, "normal", normal.ToString(), "gold", gold.ToString());
        }

        public void Present(string userId, UnityAction<ApiResult> cb)
        {
            Get("presents?user_id=" + userId, cb);
        }

        public void Gacha(string userId, int times, UnityAction<ApiResult> cb)
        {
            Post("gacha", cb, "user_id", userId, "times", times.ToString());
        }

        public void CancelPresent(string userId, int capsuleId, UnityAction<ApiResult> cb)
        {
            Post("presents/cancel", cb, "user_id", userId, "capsule_id", capsuleId.ToString());
        }

        public void Medal(string userId, UnityAction<ApiResult> cb)
        {
            Get("medals?user_id=" + userId, cb);
        }

        public void LoginBonus(string userId, UnityAction<ApiResult> cb)
        {
            Post("login_bonus", cb, "user_id", userId);
        }

        public void LoginBonusList(UnityAction<ApiResult> cb)
        {
            Get("login_bonus/list", cb);
        }

        public void VersionChecks(UnityAction<ApiResult> cb)
        {
            // The platform is always sent as android, together with Define.Version.
            Get("version_checks?platform=android&version=" + Define.Version, cb);
        }

        public void Campaign(UnityAction<ApiResult> cb)
        {
            Get("campaign", cb);
        }

        void Get(string path, UnityAction<ApiResult> cb)
        {
            StartCoroutine(Send(UnityWebRequest.Get(_Url + "/" + path), cb));
        }

        /// <summary>
        /// form: field names and values in turn.
        /// </summary>
        void Post(string path, UnityAction<ApiResult> cb, params string[] form)
        {
            var fields = new Dictionary<string, string>();
            // The form must have an even length. For example, ("user_id","5","times","1") becomes
            // {user_id:5, times:1}. A repeated name keeps its last value.
            for (int i = 0; i < form.Length; i += 2)
            {
                fields[form[i]] = form[i + 1];
            }
            StartCoroutine(Send(UnityWebRequest.Post(_Url + "/" + path, fields), cb));
        }

        IEnumerator Send(UnityWebRequest request, UnityAction<ApiResult> cb)
        {
            // The request is disposed only after the callback has run.
            using (request)
            {
                request.timeout = _Timeout;

                yield return request.SendWebRequest();

                //  サーバー日時を反映 (TimeManager reads "DATE").
                var headers = request.GetResponseHeaders();
                // Headers are missing when no response arrived, and then the time is left as it
                // was.
                if (headers != null)
                {
                    // Header keys are uppercased, so "Date" arrives as "DATE". Nothing happens
                    // when no TimeManager exists.
                    TimeManager.Instance?.SetDate(headers.ToDictionary(x => x.Key.ToUpper(), x => x.Value));
                }

                var status = ToStatus(request);
                // The raw code is kept only for unclassified replies. A 500, for example, gives
                // code "500".
                var code = status == NetworkStatus.Status.ErrorUnknown ? request.responseCode.ToString() : null;

                // The body text is passed even for error statuses, such as a maintenance reply.
                cb?.Invoke(new ApiResult(status, request.downloadHandler.text, code));
            }
        }

        /// <summary>
        /// HTTP結果をステータスへ: 503 maintenance, 401/403/404 suspended/banned/no user.
        /// </summary>
        static NetworkStatus.Status ToStatus(UnityWebRequest request)
        {
            // Connection errors are checked first, and the error text "Request timeout" is what
            // tells a timeout apart from other failures.
            if (request.result == UnityWebRequest.Result.ConnectionError)
            {
                return request.error == "Request timeout" ? NetworkStatus.Status.Timeout : NetworkStatus.Status.Error;
            }

            // Every other outcome is judged only by its HTTP code, so a 500 becomes ErrorUnknown.
            switch (request.responseCode)
            {
                case 200: return NetworkStatus.Status.OK;
                case 503: return NetworkStatus.Status.Maintenance;
                case 401: return NetworkStatus.Status.UserSuspended;
                case 403: return NetworkStatus.Status.UserBanned;
                case 404: return NetworkStatus.Status.UserNone;
                default:  return NetworkStatus.Status.ErrorUnknown;
            }
        }
    }
}
