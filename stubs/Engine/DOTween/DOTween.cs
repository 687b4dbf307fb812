// Stands in for DOTween's core: tweens and sequences driven each frame by a hidden runner object.
// A tween autoplays from the frame after it is made, captures its start value on its first update,
// is killed silently when its target is destroyed, and runs OnComplete after its last value is set.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, OutBack }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        static DOTweenRunner runner;

        public static Sequence Sequence() { return new Sequence(); }

        public static void KillAll(bool complete = false)
        {
            if (!runner) return;
            foreach (Tween t in runner.tweens.ToArray()) t.Kill(complete);
            runner.tweens.Clear();
        }

        internal static void Register(Tween t)
        {
            if (!runner)
            {
                var go = new GameObject("[DOTween]");
                runner = go.AddComponent<DOTweenRunner>();
            }
            t.createdFrame = Time.frameCount;
            runner.tweens.Add(t);
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutBack: { const float s = 1.70158f; t -= 1f; return t * t * ((s + 1f) * t + s) + 1f; }
                default: return t;
            }
        }

        // Callbacks run as in DOTween's safe mode: an exception is logged and the tween goes on.
        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogWarning("DOTween callback error: " + e); }
        }
    }

    // The hidden object that updates the standalone tweens once per frame.
    public class DOTweenRunner : MonoBehaviour
    {
        [NonSerialized] internal List<Tween> tweens = new List<Tween>();

        void Update()
        {
            int frame = Time.frameCount;
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) { tweens.Remove(t); continue; }
                if (t.createdFrame == frame || !t.playing) continue;
                t.Advance(dt);
                if (!t.active) tweens.Remove(t);
            }
        }
    }

    public abstract class Tween
    {
        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal int createdFrame;
        internal Sequence parent;
        internal float elapsed;
        internal float delay;
        internal float delayElapsed;
        internal float duration;
        internal Ease ease = DOTween.defaultEaseType;
        internal TweenCallback onComplete;

        public float Duration() { return duration; }
        public float Elapsed() { return elapsed; }
        public bool IsActive() { return active; }
        public bool IsPlaying() { return active && playing; }
        public bool IsComplete() { return !active && started && elapsed >= duration; }

        public Tween Play() { if (active) playing = true; return this; }
        public Tween Pause() { if (active) playing = false; return this; }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Complete();
            active = false;
        }

        // Jumps to the end: last values set, callbacks and OnComplete run, tween killed.
        public void Complete()
        {
            if (!active) return;
            elapsed = duration;
            if (Goto(duration)) Finish();
            else active = false;
        }

        // Standalone update (the runner): delay first, then time.
        internal void Advance(float dt)
        {
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
            }
            elapsed = Math.Min(elapsed + dt, duration);
            if (!Goto(elapsed)) { active = false; return; }
            if (elapsed >= duration) Finish();
        }

        internal void Finish()
        {
            active = false;
            DOTween.Call(onComplete);
        }

        // Sets the state at local time t in [0, duration]; false when the target is gone.
        internal abstract bool Goto(float t);
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Action capture;
        readonly Action<float, bool> apply;

        // capture reads the start value; apply(eased fraction, atEnd) sets the value.
        internal Tweener(UnityEngine.Object target, float duration, Action capture, Action<float, bool> apply)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            this.capture = capture;
            this.apply = apply;
            DOTween.Register(this);
        }

        internal override bool Goto(float t)
        {
            if (target == null) return false;
            if (!started) { started = true; capture(); }
            bool atEnd = t >= duration;
            apply(atEnd ? 1f : DOTween.Evaluate(ease, duration > 0 ? t / duration : 1f), atEnd);
            return true;
        }
    }

    public class Sequence : Tween
    {
        class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        readonly List<Item> items = new List<Item>();
        float lastInsert;

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.Register(this);
        }

        public Sequence Append(Tween t) { return Insert(duration, t); }
        public Sequence Join(Tween t) { return Insert(lastInsert, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t == this) return this;
            t.parent = this;
            atPosition += t.delay;
            t.delay = 0;
            lastInsert = atPosition;
            Add(new Item { at = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback) { return InsertCallback(duration, callback); }

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            if (callback == null) return this;
            Add(new Item { at = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += Math.Max(0f, interval);
            return this;
        }

        public new Sequence Play() { base.Play(); return this; }

        void Add(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].at > item.at) i--;
            items.Insert(i, item);
        }

        // Items are run in timeline order: each one reached is brought to its local time; a
        // nested tween whose target is gone is dropped and the sequence goes on.
        internal override bool Goto(float t)
        {
            started = true;
            foreach (Item it in items.ToArray())
            {
                if (it.done || t < it.at) continue;
                if (!active) break;
                if (it.callback != null)
                {
                    it.done = true;
                    DOTween.Call(it.callback);
                    continue;
                }
                Tween tw = it.tween;
                if (!tw.active) { it.done = true; continue; }
                float local = Math.Min(t - it.at, tw.duration);
                if (!tw.Goto(local)) { it.done = true; tw.active = false; continue; }
                if (local >= tw.duration) { it.done = true; tw.Finish(); }
            }
            return true;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = Math.Max(0f, delay); return t; }
    }
}
