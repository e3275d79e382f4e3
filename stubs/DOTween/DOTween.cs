// Stand-in for DOTween (DG.Tweening): a tween moves its value to the end over its duration in the
// engine's frame loop, then runs OnComplete and, being auto-killed, OnKill; a Sequence runs its
// parts in order. Only the members the game calls, and the UI and text shortcuts it uses.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        OutBack,
        InBack,
        InOutBack
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public static class DOTween
    {
        internal static readonly List<Tween> s_tweens = new List<Tween>();
        private static bool s_hooked;

        public static float timeScale { get; set; } = 1f;
        public static Ease defaultEaseType { get; set; } = Ease.OutQuad;

        internal static void Add(Tween t)
        {
            if (!s_hooked)
            {
                s_hooked = true;
                Engine.LateFrame += Update;
                Engine.ResetHook += () => s_tweens.Clear();
            }
            s_tweens.Add(t);
        }

        private static void Update()
        {
            foreach (Tween t in s_tweens.ToList())
            {
                if (!t.m_killed && !t.m_inSequence)
                    t.Advance((t.m_unscaled ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale);
            }
            s_tweens.RemoveAll(t => t.m_killed);
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            Add(s);
            return s;
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new Tweener<float>(getter, v => setter(v), endValue, duration, Mathf.LerpUnclamped);
        }

        public static int KillAll(bool complete = false)
        {
            int count = 0;
            foreach (Tween t in s_tweens.ToList())
            {
                if (!t.m_killed)
                {
                    t.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in s_tweens.Where(t => !t.m_killed && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId))).ToList())
            {
                t.Kill(complete);
                count++;
            }
            return count;
        }

        public static bool IsTweening(object targetOrId)
        {
            return s_tweens.Any(t => !t.m_killed && t.m_playing && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)));
        }
    }

    public abstract class Tween
    {
        internal float m_duration;
        internal float m_elapsed;
        internal float m_delay;
        internal bool m_playing = true;
        internal bool m_killed;
        internal bool m_completed;
        internal bool m_inSequence;
        internal bool m_unscaled;
        internal bool m_autoKill = true;
        internal int m_loops = 1;
        internal int m_loopsDone;
        internal LoopType m_loopType;
        internal Ease m_ease = DOTween.defaultEaseType;

        public TweenCallback onComplete;
        public TweenCallback onKill;
        public TweenCallback onUpdate;
        public TweenCallback onStart;
        public object target;
        public object id;
        public float timeScale = 1f;

        private bool m_startFired;

        internal float Duration
        {
            get { return m_delay + m_duration * (m_loops < 0 ? 1 : m_loops); }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - Mathf.Pow(-2f * t + 2f, 2f) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - Mathf.Pow(1f - t, 3f);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
                case Ease.OutBack: return 1f + 2.70158f * Mathf.Pow(t - 1f, 3f) + 1.70158f * Mathf.Pow(t - 1f, 2f);
                case Ease.InBack: return 2.70158f * t * t * t - 1.70158f * t * t;
                case Ease.InOutBack: return t < 0.5f ? Evaluate(Ease.InBack, 2f * t) / 2f : 0.5f + Evaluate(Ease.OutBack, 2f * t - 1f) / 2f;
                default: return 1f - (1f - t) * (1f - t);
            }
        }

        /// <summary>
        /// Moves the tween on by dt seconds; at its end it completes.
        /// </summary>
        internal void Advance(float dt)
        {
            if (m_killed || !m_playing || m_completed)
                return;
            m_elapsed += dt * timeScale;
            if (m_elapsed < m_delay)
                return;
            if (!m_startFired)
            {
                m_startFired = true;
                onStart?.Invoke();
            }
            float local = m_elapsed - m_delay;
            if (m_loops >= 0 && local >= m_duration * m_loops)
            {
                Apply(m_loops % 2 == 0 && m_loopType == LoopType.Yoyo ? 0f : 1f);
                onUpdate?.Invoke();
                Finish();
                return;
            }
            float cycle = m_duration <= 0f ? 1f : local / m_duration;
            int loop = (int)cycle;
            float frac = cycle - loop;
            if (m_loopType == LoopType.Yoyo && loop % 2 == 1)
                frac = 1f - frac;
            Apply(frac);
            onUpdate?.Invoke();
        }

        internal abstract void Apply(float fraction);

        /// <summary>
        /// A sequence drives its parts to their own time.
        /// </summary>
        internal void GotoTime(float t)
        {
            if (m_killed || m_completed)
                return;
            m_elapsed = 0f;
            m_playing = true;
            Advance(t / Math.Max(timeScale, 0.0001f));
        }

        internal virtual void Finish()
        {
            m_completed = true;
            m_playing = false;
            onComplete?.Invoke();
            if (m_autoKill && !m_inSequence)
                Kill();
        }

        public void Kill(bool complete = false)
        {
            if (m_killed)
                return;
            if (complete && !m_completed)
            {
                Complete();
                if (m_killed)
                    return;
            }
            m_killed = true;
            m_playing = false;
            onKill?.Invoke();
        }

        public void Complete()
        {
            if (m_killed || m_completed)
                return;
            m_elapsed = m_loops < 0 ? m_delay + m_duration : Duration;
            Apply(1f);
            Finish();
        }
    }

    public class Tweener : Tween
    {
        internal Action<float> m_apply;

        internal override void Apply(float fraction)
        {
            m_apply?.Invoke(Evaluate(m_ease, fraction));
        }
    }

    internal sealed class Tweener<T> : Tweener
    {
        public Tweener(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            T start = default(T);
            bool captured = false;
            m_duration = duration;
            m_apply = e =>
            {
                if (!captured)
                {
                    start = getter();
                    captured = true;
                }
                setter(lerp(start, endValue, e));
            };
            DOTween.Add(this);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> m_items = new List<KeyValuePair<float, Tween>>();
        private readonly List<KeyValuePair<float, TweenCallback>> m_callbacks = new List<KeyValuePair<float, TweenCallback>>();
        private readonly HashSet<int> m_fired = new HashSet<int>();
        private float m_lastStart;

        internal Sequence()
        {
            m_ease = Ease.Linear;
        }

        internal Sequence Insert(float at, Tween t)
        {
            t.m_inSequence = true;
            m_items.Add(new KeyValuePair<float, Tween>(at, t));
            m_lastStart = at;
            m_duration = Math.Max(m_duration, at + t.Duration);
            return this;
        }

        internal Sequence Append(Tween t)
        {
            return Insert(m_duration, t);
        }

        internal Sequence Join(Tween t)
        {
            return Insert(m_lastStart, t);
        }

        internal Sequence AppendCallback(TweenCallback callback)
        {
            m_callbacks.Add(new KeyValuePair<float, TweenCallback>(m_duration, callback));
            return this;
        }

        internal Sequence InsertCallback(float at, TweenCallback callback)
        {
            m_callbacks.Add(new KeyValuePair<float, TweenCallback>(at, callback));
            m_duration = Math.Max(m_duration, at);
            return this;
        }

        internal Sequence AppendInterval(float interval)
        {
            m_duration += interval;
            return this;
        }

        /// <summary>
        /// The fraction is used as is, without Evaluate, so SetEase on a Sequence has no effect in
        /// this stub, while DOTween eases the whole sequence.
        /// </summary>
        internal override void Apply(float fraction)
        {
            float now = fraction * m_duration;
            foreach (KeyValuePair<float, Tween> item in m_items)
            {
                if (now >= item.Key)
                    item.Value.GotoTime(now - item.Key);
            }
            for (int i = 0; i < m_callbacks.Count; i++)
            {
                if (m_callbacks[i].Key <= now && m_fired.Add(i))
                    m_callbacks[i].Value?.Invoke();
            }
        }

        internal override void Finish()
        {
            foreach (KeyValuePair<float, Tween> item in m_items)
            {
                if (!item.Value.m_completed)
                    item.Value.Complete();
            }
            base.Finish();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.m_loops = loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.m_loops = loops; t.m_loopType = loopType; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { t.m_autoKill = autoKillOnCompletion; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.m_unscaled = isIndependentUpdate; return t; }
        /// <summary>
        /// This stub ignores the flag and returns the tween unchanged, so the end value stays
        /// absolute, unlike DOTween, where a relative tween adds the end value to the value at
        /// start.
        /// </summary>
        public static T SetRelative<T>(this T t) where T : Tween { return t; }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        /// <summary>
        /// This stub stores the action in onStart, so it fires once on the first frame past the
        /// delay, and OnPlay and OnStart on one tween overwrite each other; DOTween keeps OnPlay as
        /// its own callback.
        /// </summary>
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static Sequence Append(this Sequence s, Tween t) { return s.Append(t); }
        public static Sequence Join(this Sequence s, Tween t) { return s.Join(t); }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { return s.Insert(atPosition, t); }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { return s.AppendCallback(callback); }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { return s.InsertCallback(atPosition, callback); }
        public static Sequence AppendInterval(this Sequence s, float interval) { return s.AppendInterval(interval); }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }
        public static void Complete(this Tween t) { t.Complete(); }
        public static T Play<T>(this T t) where T : Tween { if (!t.m_killed && !t.m_completed) t.m_playing = true; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.m_playing = false; return t; }
        public static void TogglePause(this Tween t) { t.m_playing = !t.m_playing; }
        public static void Restart(this Tween t) { t.m_elapsed = 0f; t.m_completed = false; t.m_playing = true; }
        public static void Rewind(this Tween t) { t.m_elapsed = 0f; t.Apply(0f); t.m_playing = false; }
        public static bool IsActive(this Tween t) { return t != null && !t.m_killed; }
        public static bool IsPlaying(this Tween t) { return t != null && !t.m_killed && t.m_playing && !t.m_completed; }
        public static bool IsComplete(this Tween t) { return t.m_completed; }
        /// <summary>
        /// includeLoops is ignored here: the stub gives one loop's length (for a Sequence, its
        /// whole span), so a 2 s tween with SetLoops(3) reports 2, where DOTween reports 6.
        /// </summary>
        public static float Duration(this Tween t, bool includeLoops = true) { return t.m_duration; }
        /// <summary>
        /// includeLoops is ignored, and m_elapsed counts the delay too and is scaled by the tween's
        /// own timeScale, where DOTween's Elapsed leaves delays out.
        /// </summary>
        public static float Elapsed(this Tween t, bool includeLoops = true) { return t.m_elapsed; }
    }

    internal static class Tweens
    {
        internal static Tweener Make<T>(object target, Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            Tweener t = new Tweener<T>(getter, setter, endValue, duration, lerp);
            t.target = target;
            return t;
        }

        internal static Tweener Float(object target, Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return Make(target, getter, setter, endValue, duration, Mathf.LerpUnclamped);
        }

        internal static Tweener Vector(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
        {
            return Make(target, getter, setter, endValue, duration, Vector3.LerpUnclamped);
        }

        internal static Tweener Color(object target, Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            return Make(target, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
        }

        /// <summary>
        /// Types the text over the duration: each frame shows as many characters as the time gone
        /// allows.
        /// </summary>
        internal static Tweener Text(object target, Action<string> setter, string endValue, float duration)
        {
            endValue = endValue ?? string.Empty;
            return Make(target, () => 0f, f => setter(endValue.Substring(0, Mathf.Clamp(Mathf.FloorToInt(f * endValue.Length + 0.0001f), 0, endValue.Length))), 1f, duration, Mathf.LerpUnclamped);
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// In this and the other shortcuts, snapping is ignored: values are never rounded to whole
        /// numbers as DOTween does when snapping is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) { return Tweens.Vector(target, () => target.position, v => target.position = v, endValue, duration); }
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) { return Tweens.Float(target, () => target.position.x, v => target.position = new Vector3(v, target.position.y, target.position.z), endValue, duration); }
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) { return Tweens.Float(target, () => target.position.y, v => target.position = new Vector3(target.position.x, v, target.position.z), endValue, duration); }
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) { return Tweens.Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration); }
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) { return Tweens.Float(target, () => target.localPosition.x, v => target.localPosition = new Vector3(v, target.localPosition.y, target.localPosition.z), endValue, duration); }
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) { return Tweens.Float(target, () => target.localPosition.y, v => target.localPosition = new Vector3(target.localPosition.x, v, target.localPosition.z), endValue, duration); }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) { return Tweens.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration); }
        public static Tweener DOScale(this Transform target, float endValue, float duration) { return DOScale(target, Vector3.one * endValue, duration); }
        /// <summary>
        /// This stub has no RotateMode and lerps the Euler angles one axis at a time, so going from
        /// 350 to 10 degrees turns 340 degrees back through 180, where DOTween's default mode takes
        /// the short 20-degree way.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) { return Tweens.Vector(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration); }
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) { return Tweens.Vector(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration); }
        /// <summary>
        /// vibrato and elasticity are ignored: the scale rises once along a sine arc to start +
        /// punch and comes back to start, where DOTween's punch vibrates back and forth.
        /// </summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f) { Vector3 start = target.localScale; return Tweens.Float(target, () => 0f, f => target.localScale = start + punch * Mathf.Sin(f * Mathf.PI), 1f, duration); }
        /// <summary>
        /// vibrato, randomness, snapping and fadeOut are ignored: each frame picks a new random
        /// offset in x and y only, scaled by strength × (1 − f), so it always fades out and lands
        /// on start at f = 1.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true) { Vector3 start = target.localPosition; return Tweens.Float(target, () => 0f, f => target.localPosition = f >= 1f ? start : start + (Vector3)UnityEngine.Random.insideUnitCircle * strength * (1f - f), 1f, duration); }
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) { return Tweens.Float(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration); }
        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) { return Tweens.Color(target, () => target.color, c => target.color = c, endValue, duration); }
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) { return Tweens.Float(target, () => target.alpha, a => target.alpha = a, endValue, duration); }
        public static Tweener DOFade(this AudioSource target, float endValue, float duration) { return Tweens.Float(target, () => target.volume, v => target.volume = v, endValue, duration); }
        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration) { return Tweens.Float(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration); }
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
        public static int DOKill(this Material target, bool complete = false) { return DOTween.Kill(target, complete); }
    }

    /// <summary>
    /// The UI shortcuts (DOTween's UI module), called both as extensions and as static methods.
    /// </summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration) { return Tweens.Float(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration); }
        public static Tweener DOFade(this Image target, float endValue, float duration) { return DOFade((Graphic)target, endValue, duration); }
        public static Tweener DOFade(this Text target, float endValue, float duration) { return DOFade((Graphic)target, endValue, duration); }
        public static Tweener DOColor(this Graphic target, Color endValue, float duration) { return Tweens.Color(target, () => target.color, c => target.color = c, endValue, duration); }
        public static Tweener DOFillAmount(this Image target, float endValue, float duration) { return Tweens.Float(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration); }
        /// <summary>
        /// richTextEnabled, scrambleMode and scrambleChars are ignored: the text only grows from
        /// the left with no scrambled characters, and rich-text tags are cut through as plain
        /// characters.
        /// </summary>
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null) { return Tweens.Text(target, s => target.text = s, endValue, duration); }
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) { return Tweens.Vector(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration); }
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) { return Tweens.Vector(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration); }
        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false) { return Tweens.Float(target, () => target.value, v => target.value = v, endValue, duration); }
        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false) { return Tweens.Float(target, () => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v, endValue, duration); }
    }

    public enum ScrambleMode
    {
        None,
        All,
        Uppercase,
        Lowercase,
        Numerals,
        Custom
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return Tweens.Float(null, () => 0f, f => { }, 1f, delay).SetUpdate(ignoreTimeScale).SetEase(Ease.Linear).OnComplete(callback);
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return Tweens.Float(null, () => from, v => onVirtualUpdate(v), to, duration);
        }
    }

    public delegate void TweenCallback<in T>(T value);
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>
    /// Empty in this stub; DOTween's Path holds the waypoints and path data that its path tweens
    /// follow.
    /// </summary>
    public class Path
    {
    }
}
