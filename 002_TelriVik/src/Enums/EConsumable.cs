namespace Enums
{
    /// <summary>
    /// Field type of Potion and Stash.Consumables; no member is named by the code.
    /// </summary>
    public enum EConsumable
    {
    }
}
