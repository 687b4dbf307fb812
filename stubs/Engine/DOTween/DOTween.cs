// Stands in for DOTween's core: tweens and sequences driven each frame by a hidden runner object.
// A tween autoplays from the frame after it is made, captures its start value on its first update
// and is killed silently when its target is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public static class DOTween
    {
        static DOTweenRunner runner;

        public static Sequence Sequence() { return new Sequence(); }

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

        // DOTween's default ease, OutQuad.
        internal static float Evaluate(float t)
        {
            return -t * (t - 2f);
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
                if (t.createdFrame == frame) continue;
                t.Advance(dt);
                if (!t.active) tweens.Remove(t);
            }
        }
    }

    public abstract class Tween
    {
        internal bool active = true;
        internal int createdFrame;
        internal Sequence parent;
        internal float elapsed;
        internal float duration;

        // Standalone update (the runner).
        internal void Advance(float dt)
        {
            elapsed = Math.Min(elapsed + dt, duration);
            if (!Goto(elapsed) || elapsed >= duration) active = false;
        }

        // Sets the state at local time t in [0, duration]; false when the target is gone.
        internal abstract bool Goto(float t);
    }

    public class Tweener : Tween
    {
        readonly UnityEngine.Object target;
        readonly Action capture;
        readonly Action<float, bool> apply;
        bool started;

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
            apply(atEnd ? 1f : DOTween.Evaluate(duration > 0 ? t / duration : 1f), atEnd);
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
            DOTween.Register(this);
        }

        public Sequence Append(Tween t) { return Insert(duration, t); }
        public Sequence Join(Tween t) { return Insert(lastInsert, t); }

        Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t == this) return this;
            t.parent = this;
            lastInsert = atPosition;
            Add(new Item { at = atPosition, tween = t });
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            if (callback == null) return this;
            Add(new Item { at = duration, callback = callback });
            return this;
        }

        // Sequences autoplay; Play changes nothing.
        public Sequence Play() { return this; }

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
            foreach (Item it in items.ToArray())
            {
                if (it.done || t < it.at) continue;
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
                if (local >= tw.duration) { it.done = true; tw.active = false; }
            }
            return true;
        }
    }
}
