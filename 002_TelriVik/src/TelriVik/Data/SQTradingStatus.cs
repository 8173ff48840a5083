namespace TelriVik.Data
{
    /// <summary>
    /// Trade.status values used by the client besides the stored ones (Trade.TradeStatus, 0 to 4).
    /// </summary>
    public static class SQTradingStatus
    {
        /// <summary>
        /// A trade built on the client and not yet sent; the only state BackendService.CreateTrade accepts.
        /// </summary>
        public const int Prepped = -1;
    }
}
