/*
 * Base for ScriptableObject assets that build and return a new T.
 */
using UnityEngine;

namespace Factory
{
    public abstract class FactorySO<T> : ScriptableObject, IFactory<T>
    {
        public abstract T Create();
    }
}
