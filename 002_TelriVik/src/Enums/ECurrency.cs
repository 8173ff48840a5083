namespace Enums
{
    /// <summary>
    /// Field type of Stash.Currency; no member is named by the code.
    /// </summary>
    public enum ECurrency
    {
    }
}
