// Stand-in for the Unity engine's UnityEngine.Events: UnityEvent and UnityAction. Listeners added
// at run time are kept and called in order; they are not copied by Instantiate, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] protected List<Delegate> m_listeners = new List<Delegate>();

        public void RemoveAllListeners()
        {
            m_listeners.Clear();
        }

        public int GetPersistentEventCount()
        {
            // Always 0 in this stub, so listeners set up in the Inspector are never counted; Unity
            // returns the number of persistent listeners on the event.
            return 0;
        }

        /// <summary>
        /// Runs each listener on a copy of the list, so a listener may add or remove others.
        /// </summary>
        protected void InvokeAll(params object[] args)
        {
            foreach (Delegate d in m_listeners.ToList())
                d.DynamicInvoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_listeners.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction d in m_listeners.Cast<UnityAction>().ToList())
                d();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_listeners.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> d in m_listeners.Cast<UnityAction<T0>>().ToList())
                d(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { m_listeners.Remove(call); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> d in m_listeners.Cast<UnityAction<T0, T1>>().ToList())
                d(arg0, arg1);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        /// <summary>
        /// Always true here, while Unity reports whether the scene is actually loaded.
        /// </summary>
        public bool isLoaded { get { return true; } }
    }

    /// <summary>
    /// The game runs in one scene, which the host builds; there is nothing else to load.
    /// </summary>
    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = "Main", buildIndex = 0 };
        }

        public static int sceneCount { get { return 1; } }
    }
}

namespace UnityEngine.U2D
{
    /// <summary>
    /// A sprite atlas without art: each sprite asked for by name is a blank one of that name.
    /// </summary>
    public class SpriteAtlas : Object
    {
        private readonly System.Collections.Generic.Dictionary<string, Sprite> m_sprites = new System.Collections.Generic.Dictionary<string, Sprite>();

        public int spriteCount { get { return m_sprites.Count; } }

        public Sprite GetSprite(string name)
        {
            // Any name gives a blank sprite, made on the first request and then returned as the
            // same object on later calls, whereas Unity clones a sprite packed in the atlas.
            if (!m_sprites.TryGetValue(name, out Sprite sprite))
            {
                sprite = new Sprite { name = name };
                m_sprites[name] = sprite;
            }
            return sprite;
        }

        public int GetSprites(Sprite[] sprites)
        {
            int i = 0;
            foreach (Sprite s in m_sprites.Values)
            {
                if (i >= sprites.Length)
                    break;
                sprites[i++] = s;
            }
            return i;
        }
    }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
        public double time { get; set; }
        /// <summary>
        /// Fixed at 1.0 here; Unity reports the length of the director's playable asset.
        /// </summary>
        public double duration { get { return 1.0; } }
        public PlayState state { get; private set; }
        public event Action<PlayableDirector> stopped;

        public void Play()
        {
            state = PlayState.Playing;
        }

        public void Stop()
        {
            state = PlayState.Paused;
            stopped?.Invoke(this);
        }
    }

    public enum PlayState
    {
        Paused,
        Playing
    }
}

namespace UnityEngine.Timeline
{
    public class TimelineAsset : Object
    {
    }
}

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour
    {
    }
}
