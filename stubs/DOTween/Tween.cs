// Stand-in for DOTween's tweens (DG.Tweening): a tween moves a value from where it is when it starts
// to its end value over its duration, as the frames pass; then it runs its callbacks. A sequence
// runs its parts one after the other. A hidden engine object made on first use drives them all.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// A tween's state and its timeline: one loop lasts Duration; the place on the whole timeline
    /// (all loops) is _position. A new tween plays from the frame after the one it was made in.
    /// </summary>
    public abstract class Tween
    {
        /// <summary>Whether the tween plays towards its start.</summary>
        public bool isBackwards;

        internal float Duration;
        internal int Loops = 1;
        internal float DelayLeft;
        internal bool AutoKill = true;
        internal Ease EaseType = Ease.OutQuad;
        internal AnimationCurve EaseCurve;
        internal TweenCallback OnCompleteCallback;
        internal TweenCallback OnRewindCallback;
        internal bool Active = true;
        internal bool Playing = true;
        internal bool InSequence;
        internal UnityEngine.Object Target;

        private readonly int _createdFrame;
        private float _position;
        private bool _started;
        private bool _rendered;
        private bool _isComplete;
        private bool _isRewound;

        internal Tween()
        {
            _createdFrame = Time.frameCount;
            DOTweenComponent.Instance.Tweens.Add(this);
        }

        /// <summary>The length of all the loops.</summary>
        internal float TotalDuration { get { return Duration * Mathf.Max(1, Loops); } }

        /// <summary>Takes the start values, the first time the tween is played or moved.</summary>
        internal virtual void Startup()
        {
        }

        /// <summary>Shows the tween at the given time of one loop.</summary>
        internal abstract void Render(float time, bool forward);

        /// <summary>The eased share (0 to 1, beyond for overshooting eases) of a loop at the given time.</summary>
        internal float EasedShare(float time)
        {
            if (Duration <= 0f) return 1f;
            var share = Mathf.Clamp01(time / Duration);
            return EaseCurve != null ? EaseCurve.Evaluate(share) : DOTween.EaseValue(EaseType, share);
        }

        /// <summary>Plays the tween on by the frame's time (towards its start when backwards).</summary>
        internal void Update(float deltaTime)
        {
            if (!Active || !Playing || InSequence || Time.frameCount == _createdFrame) return;
            if (!ReferenceEquals(Target, null) && Target == null)
            {
                // Its target was destroyed: the tween ends silently.
                Active = false;
                return;
            }
            if (DelayLeft > 0f)
            {
                DelayLeft -= deltaTime;
                if (DelayLeft > 0f) return;
                deltaTime = -DelayLeft;
                DelayLeft = 0f;
            }
            Goto(isBackwards ? _position - deltaTime : _position + deltaTime, isBackwards);
        }

        /// <summary>
        /// Moves the tween to a place on its whole timeline and shows it there, restarting each
        /// loop that it passes; reaching the end going forward completes it, reaching the start
        /// going backward rewinds it.
        /// </summary>
        internal void Goto(float to, bool backwards)
        {
            if (!_started)
            {
                _started = true;
                Startup();
            }
            var total = TotalDuration;
            to = Mathf.Clamp(to, 0f, total);
            var from = _position;
            if (_rendered && to == from && !(backwards ? to <= 0f && !_isRewound : to >= total && !_isComplete)) return;
            _rendered = true;
            if (Duration > 0f && to > from)
            {
                for (var loop = LoopAt(from); loop < LoopAt(to); loop++)
                {
                    Render(Duration, true);
                    Render(0f, false);
                }
            }
            _position = to;
            var time = Duration <= 0f ? 0f : to >= total ? Duration : to - LoopAt(to) * Duration;
            Render(time, !backwards);
            if (!backwards && to >= total)
            {
                if (!_isComplete)
                {
                    _isComplete = true;
                    Completed();
                }
            }
            else
            {
                _isComplete = false;
            }
            if (backwards && to <= 0f)
            {
                if (!_isRewound)
                {
                    _isRewound = true;
                    Rewound();
                }
            }
            else if (to > 0f)
            {
                _isRewound = false;
            }
        }

        private int LoopAt(float position)
        {
            if (position >= TotalDuration) return Mathf.Max(1, Loops) - 1;
            return (int)(position / Duration);
        }

        private void Completed()
        {
            if (!InSequence) Playing = false;
            Fire(OnCompleteCallback);
            if (AutoKill && !InSequence) Active = false;
        }

        private void Rewound()
        {
            if (!InSequence) Playing = false;
            Fire(OnRewindCallback);
        }

        /// <summary>Runs a callback; an exception in it is logged and does not stop the tweens.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Sends the tween to the end of the way it plays (its start when backwards).</summary>
        internal void CompleteNow()
        {
            if (!Active) return;
            DelayLeft = 0f;
            if (isBackwards) Goto(0f, true);
            else Goto(TotalDuration, false);
        }
    }

    /// <summary>A tween of one value.</summary>
    public abstract class Tweener : Tween
    {
    }

    /// <summary>A tween of a value of type T, read and written through a getter and a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private readonly T _endValue;
        private T _startValue;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, Func<T, T, float, T> lerp, T endValue, float duration, UnityEngine.Object target)
        {
            _getter = getter;
            _setter = setter;
            _lerp = lerp;
            _endValue = endValue;
            Duration = duration;
            Target = target;
        }

        internal override void Startup() { _startValue = _getter(); }

        internal override void Render(float time, bool forward) { _setter(_lerp(_startValue, _endValue, EasedShare(time))); }
    }

    /// <summary>Tweens, intervals and callbacks played one after the other.</summary>
    public sealed class Sequence : Tween
    {
        private class Part
        {
            public float Start;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Reached;
        }

        private readonly List<Part> _parts = new List<Part>();

        internal void AddTween(Tween tween)
        {
            tween.InSequence = true;
            _parts.Add(new Part { Start = Duration + tween.DelayLeft, Tween = tween });
            Duration += tween.DelayLeft + tween.TotalDuration;
            tween.DelayLeft = 0f;
        }

        internal void AddInterval(float interval) { Duration += interval; }

        internal void AddCallback(TweenCallback callback) { _parts.Add(new Part { Start = Duration, Callback = callback }); }

        internal override void Render(float time, bool forward)
        {
            if (forward)
            {
                foreach (var part in _parts)
                {
                    if (time < part.Start) continue;
                    var first = !part.Reached;
                    part.Reached = true;
                    if (part.Tween != null) part.Tween.Goto(Mathf.Min(time - part.Start, part.Tween.TotalDuration), false);
                    else if (first) Fire(part.Callback);
                }
                return;
            }
            for (var i = _parts.Count - 1; i >= 0; i--)
            {
                var part = _parts[i];
                if (!part.Reached) continue;
                if (time <= part.Start) part.Reached = false;
                if (part.Tween != null) part.Tween.Goto(Mathf.Max(time - part.Start, 0f), true);
            }
        }
    }

    /// <summary>The hidden engine object that plays every tween by the frame's time.</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private static DOTweenComponent _instance;

        internal readonly List<Tween> Tweens = new List<Tween>();

        internal static DOTweenComponent Instance
        {
            get
            {
                if (_instance == null)
                {
                    var go = new GameObject("[DOTween]");
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<DOTweenComponent>();
                }
                return _instance;
            }
        }

        private void Update()
        {
            foreach (var tween in Tweens.ToArray()) tween.Update(Time.deltaTime);
            Tweens.RemoveAll(t => !t.Active || t.InSequence);
        }
    }
}
