using System;
using UnityEngine;

namespace Gameplay.Dungeons
{
    /// <summary>
    /// Allowed range of one room side. A class, not a struct: Dungeon adjusts MIN and MAX for
    /// parity through a method parameter and relies on the change sticking.
    /// </summary>
    [Serializable]
    public class DimensionConfiguration
    {
        [SerializeField] private int _min;
        [SerializeField] private int _max;
        [SerializeField] private bool _onlyOdd;
        [SerializeField] private bool _onlyEven;

        public int MIN { get => _min; set => _min = value; }
        public int MAX { get => _max; set => _max = value; }
        public bool OnlyOdd => _onlyOdd;
        public bool OnlyEven => _onlyEven;

        // For the serializer, which creates the object before filling its fields.
        private DimensionConfiguration()
        {
        }

        public DimensionConfiguration(int min, int max, bool onlyOdd, bool onlyEven)
        {
            _min = min;
            _max = max;
            _onlyOdd = onlyOdd;
            _onlyEven = onlyEven;
        }
    }
}
