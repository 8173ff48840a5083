// Stand-in for DOTween (DG.Tweening.Core): value interpolation for the shortcuts.
using System;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal static class Interpolate
    {
        // t may pass 1 mid-way (OutBack overshoots); t == 1 gives the end value exactly.
        internal static float Lerp(float from, float to, float t) => t == 1f ? to : from + (to - from) * t;

        internal static Vector3 Lerp(Vector3 from, Vector3 to, float t) =>
            new Vector3(Lerp(from.x, to.x, t), Lerp(from.y, to.y, t), Lerp(from.z, to.z, t));

        internal static float Snap(float value, bool snapping) => snapping ? (float)Math.Round(value) : value;
    }
}
