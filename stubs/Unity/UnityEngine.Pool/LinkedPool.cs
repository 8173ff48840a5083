// Stand-in for Unity: UnityEngine.Pool.LinkedPool<T> — a linked list of idle instances with create/get/release/destroy hooks.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public class LinkedPool<T> : IObjectPool<T> where T : class
    {
        private readonly LinkedList<T> _idle = new LinkedList<T>();
        private readonly Func<T> _create;
        private readonly Action<T> _onGet;
        private readonly Action<T> _onRelease;
        private readonly Action<T> _onDestroy;
        private readonly bool _collectionCheck;
        private readonly int _maxSize;

        public LinkedPool(Func<T> createFunc, Action<T> actionOnGet = null, Action<T> actionOnRelease = null, Action<T> actionOnDestroy = null,
            bool collectionCheck = true, int maxSize = 10000)
        {
            if (maxSize <= 0) throw new ArgumentException("maxSize must be greater than 0", nameof(maxSize));
            _create = createFunc ?? throw new ArgumentNullException(nameof(createFunc));
            _onGet = actionOnGet;
            _onRelease = actionOnRelease;
            _onDestroy = actionOnDestroy;
            _collectionCheck = collectionCheck;
            _maxSize = maxSize;
        }

        public int CountInactive => _idle.Count;

        /// <summary>Takes the most recently released instance, or creates one when none is idle.</summary>
        public T Get()
        {
            T element;
            if (_idle.Count > 0)
            {
                element = _idle.First.Value;
                _idle.RemoveFirst();
            }
            else
            {
                element = _create();
            }
            _onGet?.Invoke(element);
            return element;
        }

        /// <summary>Keeps the instance for reuse, or destroys it when the pool already holds maxSize idle ones.</summary>
        public void Release(T element)
        {
            if (_collectionCheck && _idle.Contains(element))
            {
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            }
            _onRelease?.Invoke(element);
            if (_idle.Count < _maxSize) _idle.AddFirst(element);
            else _onDestroy?.Invoke(element);
        }

        /// <summary>Destroys every idle instance.</summary>
        public void Clear()
        {
            while (_idle.Count > 0)
            {
                T element = _idle.First.Value;
                _idle.RemoveFirst();
                _onDestroy?.Invoke(element);
            }
        }
    }
}
