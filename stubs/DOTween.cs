// Stand-in for DOTween: a linear float tween, moved by the stand-in engine's frame loop
// (real DOTween moves its tweens from a hidden MonoBehaviour of its own).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Linear is the only ease here, and every tween of this stand-in moves linearly.</summary>
    public enum Ease { Linear }

    public class Tween
    {
        internal DOSetter<float> setter;
        internal float startValue, endValue, duration, startTime;

        public Tween SetEase(Ease ease) => this;

        /// <summary>Sets the value for the current time; true once it stands at endValue.</summary>
        internal bool Step()
        {
            float progress = (Time.time - startTime) / duration;
            setter(progress >= 1 ? endValue : startValue + (endValue - startValue) * progress);
            return progress >= 1;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        public static Tween To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var tween = new Tween { setter = setter, startValue = getter(), endValue = endValue, duration = duration, startTime = Time.time };
            tweens.Add(tween);
            return tween;
        }

        internal static void Update() => tweens.RemoveAll(tween => tween.Step());

        internal static void Clear() => tweens.Clear();
    }
}
