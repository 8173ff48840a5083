/*
 * Fetches trade listings and trading info from BackendService in coroutines on this component and
 * deserializes the JSON replies with Newtonsoft. The trading fee is cached after the first
 * successful fetch.
 */
using System;
using System.Collections.Generic;
using TelriVik.Core;
using TelriVik.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TelriVik.GameServices
{
    public class TradeManager : Manager
    {
        /// <summary>
        /// -1 means the fee has not been fetched yet, and GetInfo fetches only while it is -1.
        /// </summary>
        public int tradeFee = -1;

        private List<Trade> trades;
        public int raiderIdToLoadOnStart = -1;

        public override void InitializeManager()
        {
            base.InitializeManager();
            ServiceLocator.Register<TradeManager>(this);
            _managerInitialized = true;
        }

        public void RefreshTradesDelegate(Action<List<Trade>> callback, Action errorCallback = null)
        {
            StartCoroutine(
                ServiceLocator.Get<BackendService>().GetTrades(
                    obj =>
                    {
                        // The latest listing is stored in trades before it is passed to the
                        // callback.
                        trades = JsonConvert.DeserializeObject<List<Trade>>(
                            obj);
                        callback.Invoke(trades);
                    }, errorCallback)
            );
        }

        public void GetInfo(Action<int> callback)
        {
            // Each call made before the first reply arrives starts its own request; no error
            // callback is passed to GetTradingInfo.
            if (tradeFee == -1)
            {
                StartCoroutine(
                    ServiceLocator.Get<BackendService>().GetTradingInfo(obj =>
                    {
                        // JObject.Parse requires the reply to be a JSON object and throws
                        // otherwise.
                        TradeInfo tradeInfo =
                            JsonConvert.DeserializeObject<TradeInfo>(JObject.Parse(obj).ToString());
                        tradeFee = tradeInfo.fee;
                        callback.Invoke(tradeFee);
                    })
                );
            }
            else
            {
                callback.Invoke(tradeFee);
            }
        }
    }
}
