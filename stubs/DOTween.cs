// Stand-in for DOTween (not DOTween's code): the one shortcut the game's scripts call.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Turns the transform to that angle, linearly over that many seconds of frames.</summary>
    public static class ShortcutExtensions
    {
        public static void DORotate(this Transform target, Vector3 endValue, float duration)
        {
            float from = target.angle, elapsed = 0;
            Engine.tweens.Add(() =>
            {
                if (!target) return false;
                elapsed += Time.deltaTime;
                float k = Math.Min(1, elapsed / duration);
                target.angle = from + (endValue.z - from) * k;
                return k < 1;
            });
        }
    }
}
