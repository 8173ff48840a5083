// Stand-in for Unity: UnityEngine.Pool.IObjectPool<T> (what the game's pools are used through).
namespace UnityEngine.Pool
{
    public interface IObjectPool<T> where T : class
    {
        int CountInactive { get; }
        T Get();
        void Release(T element);
        void Clear();
    }
}
