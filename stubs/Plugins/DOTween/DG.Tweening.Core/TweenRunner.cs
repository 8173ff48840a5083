// Stand-in for DOTween (DG.Tweening.Core): the component that plays the live tweens each frame.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace DG.Tweening.Core
{
    /// <summary>
    /// Lives on a hidden object kept across scene loads; its Update moves every live tween by Time.deltaTime.
    /// A tween made during a frame starts playing on the next one.
    /// </summary>
    internal sealed class TweenRunner : MonoBehaviour
    {
        private static TweenRunner _instance;
        private readonly List<Tween> _tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (!_instance)
            {
                var host = new GameObject("[DOTween]");
                DontDestroyOnLoad(host);
                _instance = host.AddComponent<TweenRunner>();
            }
            _instance._tweens.Add(tween);
        }

        private void Update()
        {
            List<Exception> errors = null;
            foreach (Tween tween in _tweens.ToArray())
            {
                // A tween placed in a sequence is played by the sequence.
                if (tween.inSequence)
                {
                    _tweens.Remove(tween);
                    continue;
                }
                if (tween.createdFrame == Time.frameCount) continue;
                tween.elapsed += Time.deltaTime;
                try
                {
                    if (tween.GoTo(tween.elapsed)) _tweens.Remove(tween);
                }
                catch (Exception e)
                {
                    // A failing callback doesn't stop the other tweens; the loop reports it after they have moved.
                    (errors ??= new List<Exception>()).Add(e);
                }
            }
            if (errors == null) return;
            if (errors.Count == 1) ExceptionDispatchInfo.Capture(errors[0]).Throw();
            throw new AggregateException(errors);
        }
    }
}
