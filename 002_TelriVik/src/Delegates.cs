using TelriVik.Data;

/// <summary>
/// Receives the clicked gem and the stack count shown on its row.
/// </summary>
public delegate void CellButtonIntegerClickedForGemDelegate(Item value, int cnt);
public delegate bool SelectedCheckDelegateForGem(Item value);
public delegate void SalesCountHandler(int newValue);
public delegate void FuseDelegate(string internalName, string gemRarity);
public delegate void FuseButtonClickedDelegate(string internalName, string gemRarity);
