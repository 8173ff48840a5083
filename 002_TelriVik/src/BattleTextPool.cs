/*
 * Pooled battle UI objects, with the most recently awakened pool exposed as Instance.
 */
using UnityEngine;

public class BattleTextPool : GenericObjectPool<ActivatedBattleUI>
{
    public static BattleTextPool Instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        Instance = this;
    }
}
