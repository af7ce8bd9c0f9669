// Small working replacement for DOTween: tweens and sequences that play over Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three eases exist in this stub; DOTween offers many more, with OutQuad also as its
    /// default.
    /// </summary>
    public enum Ease
    {
        OutQuad,
        InExpo,
        OutBack,
    }

    public abstract class Tween
    {
        internal float duration;
        internal float elapsed;
        internal bool complete;
        internal bool relative;
        internal Ease ease = Ease.OutQuad;

        // Moves the tween to this many seconds after its start.
        internal abstract void Goto(float time);

        public Tween SetRelative(bool isRelative = true) {
            relative = isRelative;
            return this;
        }

        public Tween SetEase(Ease easeType) {
            ease = easeType;
            return this;
        }

        // Tweens play by themselves once made.
        public Tween Play() {
            return this;
        }

        public YieldInstruction WaitForCompletion() {
            return new WaitUntil(() => complete);
        }
    }

    public class Tweener : Tween
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3 endValue;
        bool started;
        internal Vector3 from;
        Vector3 to;

        internal Tweener(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            DOTween.Play(this);
        }

        internal override void Goto(float time) {
            if (!started) {
                started = true;
                from = getter();
                to = relative ? from + endValue : endValue;
            }
            var t = duration > 0f ? Math.Min(time / duration, 1f) : 1f;
            Apply(t, Eased(t));
            complete = time >= duration;
        }

        internal virtual void Apply(float t, float eased) {
            setter(from + (to - from) * eased);
        }

        internal void Set(Vector3 value) {
            setter(value);
        }

        float Eased(float t) {
            switch (ease) {
            case Ease.InExpo:
                return t == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
            case Ease.OutBack:
                const float c1 = 1.70158f;
                return 1f + (c1 + 1f) * (float)Math.Pow(t - 1f, 3) + c1 * (t - 1f) * (t - 1f);
            default:
                return 1f - (1f - t) * (1f - t);
            }
        }
    }

    // Shakes around the place it starts from and ends there.
    class Shaker : Tweener
    {
        /// <summary>
        /// The fixed seed makes every run shake the same way, unlike DOTween, whose shakes use
        /// Unity's random numbers and differ between runs.
        /// </summary>
        static readonly System.Random random = new System.Random(1);
        readonly float strength;
        readonly int vibrato;
        readonly float randomness;
        readonly bool snapping;
        readonly bool fadeOut;
        int shake = -1;
        float angle;

        internal Shaker(Transform target, float duration, float strength, int vibrato, float randomness, bool snapping, bool fadeOut)
            : base(() => target.localPosition, v => target.localPosition = v, Vector3.one, duration) {
            this.strength = strength;
            this.vibrato = vibrato;
            this.randomness = randomness;
            this.snapping = snapping;
            this.fadeOut = fadeOut;
        }

        internal override void Apply(float t, float eased) {
            if (t >= 1f) {
                Set(from);
                return;
            }
            var index = (int)(t * duration * vibrato);
            if (index != shake) {
                shake = index;
                angle += 180f + (float)(random.NextDouble() * 2 - 1) * randomness;
            }
            var power = fadeOut ? strength * (1f - t) : strength;
            var radians = angle * Math.PI / 180;
            var offset = new Vector3((float)Math.Cos(radians) * power, (float)Math.Sin(radians) * power, 0f);
            if (snapping) {
                offset = new Vector3((float)Math.Round(offset.x), (float)Math.Round(offset.y), 0f);
            }
            Set(from + offset);
        }
    }

    public class Sequence : Tween
    {
        readonly List<Tween> tweens = new List<Tween>();
        readonly List<float> starts = new List<float>();
        readonly List<TweenCallback> callbacks = new List<TweenCallback>();
        float lastStart;

        internal Sequence() {
            DOTween.Play(this);
        }

        public Sequence Append(Tween tween) {
            lastStart = duration;
            return Join(tween);
        }

        public Sequence Join(Tween tween) {
            DOTween.Stop(tween);
            Insert(lastStart, tween, null);
            duration = Math.Max(duration, lastStart + tween.duration);
            return this;
        }

        public Sequence AppendInterval(float interval) {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback) {
            Insert(duration, null, callback);
            return this;
        }

        void Insert(float start, Tween tween, TweenCallback callback) {
            starts.Add(start);
            tweens.Add(tween);
            callbacks.Add(callback);
        }

        internal override void Goto(float time) {
            for (var i = 0; i < tweens.Count; i++) {
                if (time < starts[i]) {
                    continue;
                }
                if (callbacks[i] != null) {
                    var callback = callbacks[i];
                    callbacks[i] = null;
                    callback();
                } else if (tweens[i] != null && !tweens[i].complete) {
                    tweens[i].Goto(time - starts[i]);
                }
            }
            complete = time >= duration;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> playing = new List<Tween>();
        static GameObject runner;

        public static Sequence Sequence() {
            return new Sequence();
        }

        internal static void Play(Tween tween) {
            if (runner == null) {
                runner = new GameObject("[DOTween]");
                runner.AddComponent<DOTweenComponent>();
            }
            playing.Add(tween);
        }

        internal static void Stop(Tween tween) {
            playing.Remove(tween);
        }

        /// <summary>
        /// Tweens advance only by Time.deltaTime here; DOTween's time scale and loops have no
        /// counterpart in this stub.
        /// </summary>
        internal static void Update(float deltaTime) {
            foreach (var tween in playing.ToArray()) {
                tween.elapsed += deltaTime;
                tween.Goto(tween.elapsed);
                if (tween.complete) {
                    playing.Remove(tween);
                }
            }
        }
    }

    class DOTweenComponent : MonoBehaviour
    {
        void Update() {
            DOTween.Update(Time.deltaTime);
        }
    }
}
