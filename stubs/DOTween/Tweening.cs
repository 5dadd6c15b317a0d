// Stand-in for DOTween (DG.Tweening): the Transform shortcuts that the game's scripts call. Each moves its
// value from where it is to the end value over its duration, advanced every frame by a runner object in the
// scene, and ends exactly at the end value. Not the DOTween library.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum RotateMode
    {
        LocalAxisAdd
    }

    public static class ShortcutExtensions
    {
        public static void DOScale(this Transform target, float endValue, float duration)
        {
            var from = target.localScale;
            Tween.Run(p => target.localScale = Lerp(from, new Vector3(endValue, endValue, endValue), p), duration);
        }

        public static void DOScaleY(this Transform target, float endValue, float duration)
        {
            var from = target.localScale.y;
            Tween.Run(p => target.localScale.y = Lerp(from, endValue, p), duration);
        }

        public static void DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            var from = target.localPosition.y;
            Tween.Run(p => target.localPosition.y = Lerp(from, endValue, p), duration);
        }

        public static void DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var from = target.position;
            Tween.Run(p => target.position = Lerp(from, endValue, p), duration);
        }

        // LocalAxisAdd: the angles are added to the current local rotation.
        public static void DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            var from = target.localEulerAngles;
            Tween.Run(p => target.localEulerAngles = Lerp(from, from + endValue, p), duration);
        }

        static float Lerp(float from, float to, float p) => p >= 1 ? to : from + (to - from) * p;

        static Vector3 Lerp(Vector3 from, Vector3 to, float p) => new Vector3(Lerp(from.x, to.x, p), Lerp(from.y, to.y, p), Lerp(from.z, to.z, p));
    }

    class Tween : MonoBehaviour
    {
        static Tween runner;
        readonly List<(Action<float> apply, float duration, float elapsed)> tweens = new List<(Action<float>, float, float)>();

        internal static void Run(Action<float> apply, float duration)
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]").AddComponent<Tween>();
            }
            runner.tweens.Add((apply, duration, 0));
        }

        void LateUpdate()
        {
            for (int i = tweens.Count - 1; i >= 0; i--)
            {
                var t = tweens[i];
                t.elapsed += Time.deltaTime;
                t.apply(Math.Min(1, t.elapsed / t.duration));
                tweens[i] = t;
                if (t.elapsed >= t.duration)
                {
                    tweens.RemoveAt(i);
                }
            }
        }
    }
}
