// Stand-in for DOTween (DG.Tweening): Tween, Tweener and Sequence, only what the game calls.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    /// <summary>
    /// A tween's clock: after its delay it plays over its duration. The runner (or the sequence holding it) moves it
    /// with GoTo; at the end it renders the end state exactly and calls onComplete.
    /// </summary>
    public abstract class Tween
    {
        public TweenCallback onComplete;

        internal float delay;
        internal Func<float, float> curve = EaseCurves.Default;
        internal bool inSequence;
        internal float elapsed;
        internal readonly int createdFrame = Time.frameCount;

        private bool _started;
        private bool _finished;

        internal abstract float Duration { get; }

        // Length on a timeline: the delay, then the duration.
        internal float FullLength => delay + Duration;

        // False once the tweened object is destroyed; the tween is then dropped without completing.
        internal virtual bool TargetAlive => true;

        // Called when the tween starts playing (after its delay): captures the start values.
        protected abstract void Begin();

        protected abstract void Render(float time, bool atEnd);

        /// <summary>Moves the tween to <paramref name="time"/> seconds after it was placed. True once it is over.</summary>
        internal bool GoTo(float time)
        {
            if (_finished) return true;
            if (!TargetAlive)
            {
                _finished = true;
                return true;
            }
            float local = time - delay;
            if (local < 0f) return false;
            if (!_started)
            {
                _started = true;
                Begin();
            }
            if (local < Duration)
            {
                Render(local, false);
                return false;
            }
            Render(Duration, true);
            _finished = true;
            onComplete?.Invoke();
            return true;
        }
    }

    /// <summary>Tweens one value of one object from where it is when the tween starts to an end value.</summary>
    public sealed class Tweener : Tween
    {
        private readonly Object _target;
        private readonly float _duration;
        private readonly Func<Action<float>> _begin;
        private Action<float> _apply;

        // begin captures the start value and returns the setter for an eased progress (1 = the end value exactly).
        private Tweener(Object target, float duration, Func<Action<float>> begin)
        {
            _target = target;
            _duration = Math.Max(0f, duration);
            _begin = begin;
        }

        internal static Tweener Play(Object target, float duration, Func<Action<float>> begin)
        {
            var tweener = new Tweener(target, duration, begin);
            TweenRunner.Add(tweener);
            return tweener;
        }

        internal override float Duration => _duration;
        internal override bool TargetAlive => _target;

        protected override void Begin() => _apply = _begin();

        protected override void Render(float time, bool atEnd) => _apply(atEnd ? 1f : curve(time / _duration));
    }

    /// <summary>Plays its tweens on a timeline, each from its position; it ends after the last one.</summary>
    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> _children = new List<(float, Tween)>();
        private float _length;

        internal Sequence() { }

        internal override float Duration => _length;

        public Sequence Append(Tween tween) => Insert(_length, tween);

        public Sequence AppendInterval(float interval)
        {
            _length += Math.Max(0f, interval);
            return this;
        }

        public Sequence Insert(float atPosition, Tween tween)
        {
            tween.inSequence = true;
            // Kept in timeline order, so a later tween captures its start value after an earlier one has ended.
            int i = _children.Count;
            while (i > 0 && _children[i - 1].at > atPosition) i--;
            _children.Insert(i, (atPosition, tween));
            _length = Math.Max(_length, atPosition + tween.FullLength);
            return this;
        }

        protected override void Begin() { }

        protected override void Render(float time, bool atEnd)
        {
            foreach (var (at, tween) in _children)
            {
                tween.GoTo(atEnd ? float.PositiveInfinity : time - at);
            }
        }
    }
}
