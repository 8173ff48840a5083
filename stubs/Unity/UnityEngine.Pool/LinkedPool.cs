// Stand-in for Unity: UnityEngine.Pool.LinkedPool<T> — the same pool as ObjectPool<T> (idle instances reused last-in first-out,
// create/get/release/destroy hooks); only Unity's storage differs, which nothing here sees.
using System;

namespace UnityEngine.Pool
{
    public class LinkedPool<T> : ObjectPool<T> where T : class
    {
        public LinkedPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int maxSize = 10000)
            : base(createFunc, actionOnGet, actionOnRelease, actionOnDestroy, collectionCheck, 10, maxSize)
        {
        }
    }
}
