// Stand-in for DOTween (Demigiant), namespace DG.Tweening: the DO* shortcuts that src calls on engine objects
// (Transform: ShortcutExtensions; RectTransform and UI graphics: ShortcutExtensions46). Each makes a tween whose
// target is the receiver, that reads its start value when it starts and writes the interpolated value each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static Tweener Make<T>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, object target)
        {
            Tweener t = new Tweener();
            t.m_Target = target;
            t.m_Duration = duration;
            T start = default(T);
            t.m_Startup = () => { start = getter(); };
            t.m_Setter = p => setter(lerp(start, endValue, p));
            DOTweenRunner.Add(t);
            return t;
        }

        internal static Tweener MakeColor(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration, object target)
        {
            Tweener t = null;
            t = Make(getter, c =>
            {
                if (t.m_AlphaOnly)
                {
                    Color current = getter();
                    current.a = c.a;
                    c = current;
                }
                setter(c);
            }, endValue, duration, LerpColor, target);
            return t;
        }

        /// <summary>A tween that moves a value by a shake around where it started, ending back there.</summary>
        internal static Tweener MakeShake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut, object target)
        {
            Tweener t = new Tweener();
            t.m_Target = target;
            t.m_Duration = duration;
            t.m_Ease = Ease.Linear;
            Vector3 start = Vector3.zero;
            int count = Math.Max(2, (int)Math.Round(vibrato * duration));
            t.m_Startup = () => { start = getter(); };
            t.m_Setter = p =>
            {
                float x = p * count;
                int k = Math.Min((int)Math.Floor(x), count - 1);
                float f = x - k;
                setter(start + Vector3.LerpUnclamped(ShakeOffset(k, count, strength, randomness, fadeOut), ShakeOffset(k + 1, count, strength, randomness, fadeOut), f));
            };
            DOTweenRunner.Add(t);
            return t;
        }

        private static Vector3 ShakeOffset(int k, int count, Vector3 strength, float randomness, bool fadeOut)
        {
            if (k <= 0 || k >= count)
            {
                return Vector3.zero;
            }
            float amount = fadeOut ? 1f - (float)k / count : 1f;
            double angle = k * Math.PI * (1f + Mathf.Clamp(randomness, 0f, 180f) / 180f) * 0.97;
            return new Vector3((float)Math.Cos(angle) * strength.x * amount, (float)Math.Sin(angle) * strength.y * amount, (float)Math.Cos(angle * 0.5) * strength.z * amount);
        }

        /// <summary>A jump: the value moves to its end while rising and falling numJumps times by jumpPower on y.</summary>
        internal static Sequence MakeJump(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float jumpPower, int numJumps, float duration, object target)
        {
            Tweener t = new Tweener();
            t.m_Target = target;
            t.m_Duration = duration;
            t.m_Ease = Ease.Linear;
            Vector3 start = Vector3.zero;
            int jumps = Math.Max(1, numJumps);
            t.m_Startup = () => { start = getter(); };
            t.m_Setter = p =>
            {
                Vector3 v = Vector3.LerpUnclamped(start, endValue, p);
                float f = p * jumps - (float)Math.Floor(p * jumps);
                if (p < 1f)
                {
                    v.y += jumpPower * 4f * f * (1f - f);
                }
                setter(v);
            };
            DOTweenRunner.Add(t);
            Sequence s = DOTween.Sequence();
            s.m_Target = target;
            s.AddTween(0f, t, false);
            return s;
        }

        internal static Color LerpColor(Color a, Color b, float p)
        {
            return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
        }

        private static Vector3 LerpAngles(Vector3 a, Vector3 b, float p)
        {
            return Vector3.LerpUnclamped(a, b, p);
        }

        private static Vector3 ShortestEnd(Vector3 start, Vector3 end)
        {
            return new Vector3(start.x + Mathf.DeltaAngle(start.x, end.x), start.y + Mathf.DeltaAngle(start.y, end.y), start.z + Mathf.DeltaAngle(start.z, end.z));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(() => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped, target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(() => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.LerpUnclamped, target);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(() => target.localPosition.x, x =>
            {
                Vector3 v = target.localPosition;
                v.x = x;
                target.localPosition = v;
            }, endValue, duration, Mathf.LerpUnclamped, target);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Make(() => target.localPosition.y, y =>
            {
                Vector3 v = target.localPosition;
                v.y = y;
                target.localPosition = v;
            }, endValue, duration, Mathf.LerpUnclamped, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(() => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Make(() => target.localScale.x, x =>
            {
                Vector3 v = target.localScale;
                v.x = x;
                target.localScale = v;
            }, endValue, duration, Mathf.LerpUnclamped, target);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Make(() => target.localScale.y, y =>
            {
                Vector3 v = target.localScale;
                v.y = y;
                target.localScale = v;
            }, endValue, duration, Mathf.LerpUnclamped, target);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, false);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, endValue, duration, mode, true);
        }

        private static Tweener Rotate(Transform target, Vector3 endValue, float duration, RotateMode mode, bool local)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                Quaternion startRotation = Quaternion.identity;
                Tweener added = Make(() => Vector3.zero, v =>
                {
                    Quaternion r = startRotation * Quaternion.Euler(v);
                    if (local)
                    {
                        target.localRotation = r;
                    }
                    else
                    {
                        target.rotation = r;
                    }
                }, endValue, duration, Vector3.LerpUnclamped, target);
                Action startup = added.m_Startup;
                added.m_Startup = () =>
                {
                    startRotation = local ? target.localRotation : target.rotation;
                    startup();
                };
                return added;
            }
            Tweener t = Make(() => local ? target.localEulerAngles : target.eulerAngles, v =>
            {
                if (local)
                {
                    target.localEulerAngles = v;
                }
                else
                {
                    target.eulerAngles = v;
                }
            }, endValue, duration, (a, b, p) => LerpAngles(a, mode == RotateMode.Fast ? ShortestEnd(a, b) : b, p), target);
            return t;
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return DOShakePosition(target, duration, new Vector3(strength, strength, 0f), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return MakeShake(() => target.localPosition, v => target.localPosition = v, duration, strength, vibrato, randomness, fadeOut, target);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return MakeShake(() => target.localEulerAngles, v => target.localEulerAngles = v, duration, strength, vibrato, randomness, fadeOut, target);
        }

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return MakeJump(() => target.position, v => target.position = v, endValue, jumpPower, numJumps, duration, target);
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return MakeJump(() => target.localPosition, v => target.localPosition = v, endValue, jumpPower, numJumps, duration, target);
        }

        /// <summary>
        /// Moves the local position through the waypoints (straight lines, or a Catmull-Rom curve through them) at an even
        /// speed; OnWaypointChange gets the number of path points passed (0 at the start, waypoints.Length at the end).
        /// </summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            Tweener t = new Tweener();
            t.m_Target = target;
            t.m_Duration = duration;
            List<Vector3> points = new List<Vector3>();
            List<float> lengths = new List<float>();
            float total = 0f;
            int samples = pathType == PathType.CatmullRom ? Math.Max(resolution, 1) * 4 : 1;
            t.m_Startup = () =>
            {
                points.Clear();
                points.Add(target.localPosition);
                points.AddRange(path);
                lengths.Clear();
                total = 0f;
                for (int i = 0; i + 1 < points.Count; i++)
                {
                    float length = 0f;
                    Vector3 previous = points[i];
                    for (int s = 1; s <= samples; s++)
                    {
                        Vector3 next = PathPoint(points, i, (float)s / samples, pathType);
                        length += (next - previous).magnitude;
                        previous = next;
                    }
                    lengths.Add(length);
                    total += length;
                }
            };
            t.m_Setter = p =>
            {
                if (lengths.Count == 0)
                {
                    t.ReportWaypoint(0);
                    return;
                }
                float distance = p * total;
                int segment = 0;
                while (segment < lengths.Count - 1 && distance > lengths[segment])
                {
                    distance -= lengths[segment];
                    segment++;
                }
                float f = lengths[segment] > 0f ? Mathf.Clamp01(distance / lengths[segment]) : 1f;
                target.localPosition = PathPoint(points, segment, f, pathType);
                t.ReportWaypoint(p >= 1f ? lengths.Count : segment);
            };
            DOTweenRunner.Add(t);
            return t;
        }

        private static Vector3 PathPoint(List<Vector3> points, int segment, float f, PathType pathType)
        {
            Vector3 p1 = points[segment];
            Vector3 p2 = points[segment + 1];
            if (pathType == PathType.Linear)
            {
                return Vector3.LerpUnclamped(p1, p2, f);
            }
            Vector3 p0 = segment > 0 ? points[segment - 1] : p1;
            Vector3 p3 = segment + 2 < points.Count ? points[segment + 2] : p2;
            float f2 = f * f;
            float f3 = f2 * f;
            return 0.5f * (2f * p1 + (p2 - p0) * f + (2f * p0 - 5f * p1 + 4f * p2 - p3) * f2 + (3f * p1 - p0 - 3f * p2 + p3) * f3);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Make(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, Vector2.LerpUnclamped, target);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Make(() => target.anchoredPosition.x, x =>
            {
                Vector2 v = target.anchoredPosition;
                v.x = x;
                target.anchoredPosition = v;
            }, endValue, duration, Mathf.LerpUnclamped, target);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Make(() => target.anchoredPosition.y, y =>
            {
                Vector2 v = target.anchoredPosition;
                v.y = y;
                target.anchoredPosition = v;
            }, endValue, duration, Mathf.LerpUnclamped, target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Make(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration, Vector2.LerpUnclamped, target);
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return DOShakeAnchorPos(target, duration, new Vector2(strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, Vector2 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return ShortcutExtensions.MakeShake(() => target.anchoredPosition, v => target.anchoredPosition = v, duration, strength, vibrato, randomness, fadeOut, target);
        }

        public static Sequence DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return ShortcutExtensions.MakeJump(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, jumpPower, numJumps, duration, target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.MakeColor(() => target.color, c => target.color = c, endValue, duration, target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(() => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, Mathf.LerpUnclamped, target);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(() => target.fillAmount, f => target.fillAmount = f, endValue, duration, Mathf.LerpUnclamped, target);
        }
    }
}
