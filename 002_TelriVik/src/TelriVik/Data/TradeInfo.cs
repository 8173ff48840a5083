/*
 * Carries one integer fee field and no behavior.
 */
namespace TelriVik.Data
{
    public class TradeInfo
    {
        public int fee;
    }
}
