/*
 * Plays one music track on a serialized AudioSource with volume fades, plus one-shot sounds and
 * looping ambients, each on its own child GameObject created per clip. Fades are coroutines run by
 * ChangeVolume, which lerps the volume over a duration equal to the volume distance and then runs
 * a callback; switching tracks fades the old one out and loads the new clip in that callback.
 * Sound and ambient sources sit in two lists, while their clip names go into m_playingSoundsList,
 * which IsPlaying queries and PlayAmbient checks; every stop path removes from both and destroys
 * the GameObject. Volumes come from the current profile held by the ApplicationContainer
 * singleton, and losing or regaining focus pauses or restarts all tracked sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.System.Application
{

    public class AudioController : MonoBehaviour
    {
        /// <summary>
        /// Clip played by OnButtonClickSound; a null clip makes PlaySound log instead of playing.
        /// </summary>
        [Header("Audio Clips")]
        [SerializeField] private AudioClip m_onClick = null;
        [SerializeField] private AudioClip m_onEnter = null;
        /// <summary>
        /// The single source that carries all music; every fade and clip swap targets it.
        /// </summary>
        [SerializeField] AudioSource m_musikSource;

        private bool m_isMusicPaused = false;
        /// <summary>
        /// Set when playback or a fade-in starts, and cleared as soon as StopMusic begins its fade,
        /// so music still audible during a fade-out already counts as stopped; OnApplicationFocus
        /// pauses and resumes music only while this is set.
        /// </summary>
        private bool m_musicIsPlayed = false;
        /// <summary>
        /// Fade-out started by StopMusic, kept so a later PlayMusic can cancel it before its
        /// callback stops the source.
        /// </summary>
        private Coroutine m_musicFadeOut;

        /// <summary>
        /// Sources created by PlaySound; each is removed after its clip length.
        /// </summary>
        private List<AudioSource> m_soundsSource = new List<AudioSource>();
        /// <summary>
        /// Looping sources created by PlayAmbient; they stay until a StopAmbient or StopAllAmbients
        /// call.
        /// </summary>
        private List<AudioSource> m_ambientsSource = new List<AudioSource>();
        /// <summary>
        /// One entry per live sound or ambient source, so a sound played twice appears twice and
        /// one removal leaves the other.
        /// </summary>
        private List<string> m_playingSoundsList = new List<string>();

        void Start()
        {
            Initialize();
        }

        public void Initialize()
        {
            m_soundsSource = new List<AudioSource>();
            m_ambientsSource = new List<AudioSource>();
        }

        public void OnButtonClickSound()
        {
            PlaySound(m_onClick);
        }

        public void OnButtonEnterSound()
        {
            PlaySound(m_onEnter);
        }

        /// <summary>
        /// Loads from a Resources folder named music, e.g. "theme" loads music/theme; a missing
        /// file gives null, which goes on to the clip overload.
        /// </summary>
        public void PlayMusic(string musicName)
        {
            PlayMusic(Resources.Load<AudioClip>("music/" + musicName));
        }

        public void PlayMusic(AudioClip clip)
        {
            // A stop still fading out is called off, so its end does not stop this request.
            if (m_musicFadeOut != null)
                StopCoroutine(m_musicFadeOut);

            // Same clip: restart only when stopped, keeping the current position; a clip that is
            // already playing is left untouched, or faded back in when it was being stopped.
            if (m_musikSource.clip == clip)
            {
                // FadeIn starts from whatever volume the source has, so a source left at 0 by a
                // finished fade-out rises back to the profile's music volume.
                if (!m_musikSource.isPlaying)
                {
                    m_musicIsPlayed = true;
                    m_musikSource.Play();

                    FadeIn(m_musikSource);
                }
                else if (!m_musicIsPlayed)
                {
                    m_musicIsPlayed = true;
                    FadeIn(m_musikSource);
                }
            }
            else
            {
                // A playing clip is faded out first, and the new clip starts from the fade's
                // callback.
                if (m_musikSource.isPlaying)
                    FadeOut(m_musikSource, 1, () => { PlayNewMusicClip(clip); });
                else
                    PlayNewMusicClip(clip);
            }
        }

        /// <summary>
        /// Volume is set to 0 before FadeIn, so the fade starts at 0 and lasts as long as the
        /// profile music volume, e.g. 0.8 fades in over 0.8 s; the coroutine's first step also sets
        /// 0, so playback starts silent.
        /// </summary>
        private void PlayNewMusicClip(AudioClip clip)
        {
            m_musikSource.clip = clip;
            m_musikSource.volume = 0.0f;

            FadeIn(m_musikSource);

            m_musikSource.Play();
            m_musicIsPlayed = true;
        }

        /// <summary>
        /// Integer Random.Range excludes its upper bound, so the index runs from 0 to Length - 1.
        /// </summary>
        public void PlayRandomMusic()
        {
            AudioClip[] audio = Resources.LoadAll<AudioClip>("music/");
            PlayMusic(audio[UnityEngine.Random.Range(0, audio.Length)]);
        }

        /// <summary>
        /// A name with no matching file leaves null in its slot, and that null can be the one
        /// picked.
        /// </summary>
        public void PlaySelectedRandomMusic(List<string> selectedTracks)
        {
            AudioClip[] clips = new AudioClip[selectedTracks.Count];

            for (int i = 0; i < selectedTracks.Count; i++)
            {
                clips[i] = Resources.Load<AudioClip>("music/" + selectedTracks[i]);
            }

            PlayMusic(clips[UnityEngine.Random.Range(0, clips.Length)]);
        }

        /// <summary>
        /// Fades to 0 over a time equal to the current volume, then stops the source; the flag is
        /// cleared at once, before the fade ends.
        /// </summary>
        public void StopMusic()
        {
            if (m_musikSource.isPlaying)
            {
                m_musicFadeOut = FadeOut(m_musikSource, 2, () => { m_musikSource.Stop(); });
                m_musicIsPlayed = false;
            }
        }

        /// <summary>
        /// Fades up only when the volume is below 0.01, as after a finished fade-out; otherwise the
        /// present volume is kept.
        /// </summary>
        public void ResumeMusic()
        {
            if (m_musikSource.clip != null)
            {
                m_musikSource.Play();

                if (m_musikSource.volume < 0.01)
                    FadeIn(m_musikSource);
            }
        }

        public void PlaySound(string soundName)
        {
            PlaySound(Resources.Load<AudioClip>("sounds/" + soundName));
        }

        /// <summary>
        /// Each call makes its own child object named after the clip, so overlapping plays of one
        /// clip get separate sources; e.g. a 1.5 s clip is removed by UnloadSoundSource 1.5 s
        /// later.
        /// </summary>
        public void PlaySound(AudioClip clip)
        {
            if (clip != null)
            {
                GameObject tempAudioGameObject = new GameObject();
                tempAudioGameObject.transform.parent = this.transform;

                tempAudioGameObject.name = clip.name;

                AudioSource tempAudioSource = tempAudioGameObject.AddComponent<AudioSource>();

                tempAudioSource.clip = clip;
                tempAudioSource.volume = Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.SoundVolume;

                tempAudioSource.Play();

                StartCoroutine(UnloadSoundSource(tempAudioSource, tempAudioSource.clip.length));

                m_soundsSource.Add(tempAudioSource);
                m_playingSoundsList.Add(tempAudioGameObject.name);
            }
            else
                Debug.Log("Sound not found");
        }

        public void PlayAmbient(string soundName)
        {
            PlayAmbient(Resources.Load<AudioClip>("sounds/" + soundName));
        }

        /// <summary>
        /// The name check covers one-shot sounds too, so an ambient is refused while a sound with
        /// the same clip name is still playing.
        /// </summary>
        public void PlayAmbient(AudioClip clip)
        {
            if (clip != null && !m_playingSoundsList.Contains(clip.name))
            {
                GameObject tempAudioGameObject = new GameObject();
                tempAudioGameObject.transform.parent = this.transform;

                tempAudioGameObject.name = clip.name;

                AudioSource tempAudioSource = tempAudioGameObject.AddComponent<AudioSource>();

                tempAudioSource.clip = clip;
                tempAudioSource.volume = Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.SoundVolume;

                tempAudioSource.loop = true;
                tempAudioSource.Play();

                m_ambientsSource.Add(tempAudioSource);
                m_playingSoundsList.Add(tempAudioGameObject.name);
            }
            else
                Debug.Log("Sound not found or currently playing");
        }

        /// <summary>
        /// Matches the last path segment, so "env/rain" finds the ambient whose clip is named rain;
        /// only '/' splits here, and only the first match is removed.
        /// </summary>
        public void StopAmbient(string soundName)
        {
            string[] path = soundName.Split('/');
            AudioSource tmpAmbientSource = m_ambientsSource.Find(x => x.clip.name == path[path.Length - 1]);

            if (tmpAmbientSource != null)
            {
                m_playingSoundsList.Remove(tmpAmbientSource.clip.name);

                m_ambientsSource.Remove(tmpAmbientSource);
                Destroy(tmpAmbientSource.gameObject);
            }
        }

        /// <summary>
        /// Matches by clip reference rather than name; only the first matching ambient is
        /// destroyed.
        /// </summary>
        public void StopAmbient(AudioClip clip)
        {
            AudioSource tmpAmbientSource = m_ambientsSource.Find(x => x.clip == clip);

            if (tmpAmbientSource != null)
            {
                m_playingSoundsList.Remove(tmpAmbientSource.clip.name);

                m_ambientsSource.Remove(tmpAmbientSource);
                Destroy(tmpAmbientSource.gameObject);
            }
        }

        /// <summary>
        /// Splits on both slash kinds, so "sfx/hit" and "sfx\hit" both look for a clip named hit;
        /// when one clip plays several times, only the first source is stopped.
        /// </summary>
        public void StopSound(string soundName)
        {
            string[] path = soundName.Split('/', '\\');
            AudioSource tmpAmbientSource = m_soundsSource.Find(x => x.clip.name == path[path.Length - 1]);

            if (tmpAmbientSource != null)
            {
                m_playingSoundsList.Remove(tmpAmbientSource.clip.name);

                m_soundsSource.Remove(tmpAmbientSource);
                Destroy(tmpAmbientSource.gameObject);
            }
        }

        public void StopSound(AudioClip clip)
        {
            AudioSource tmpAmbientSource = m_soundsSource.Find(x => x.clip == clip);

            if (tmpAmbientSource != null)
            {
                m_playingSoundsList.Remove(tmpAmbientSource.clip.name);

                m_soundsSource.Remove(tmpAmbientSource);
                Destroy(tmpAmbientSource.gameObject);
            }
        }

        /// <summary>
        /// Walks backwards so removing the current element does not shift those still to visit;
        /// Destroy takes effect at frame end, so the clip name can still be read after it.
        /// </summary>
        public void StopAllAmbients()
        {
            for (int i = m_ambientsSource.Count - 1; i >= 0; i--)
            {
                Destroy(m_ambientsSource[i].gameObject);
                m_playingSoundsList.Remove(m_ambientsSource[i].clip.name);
                m_ambientsSource.Remove(m_ambientsSource[i]);
            }
        }

        /// <summary>
        /// A source already destroyed by StopSound compares equal to null through Unity's object
        /// check, so the coroutine then does nothing; the wait runs on scaled game time.
        /// </summary>
        IEnumerator UnloadSoundSource(AudioSource audioSource, float sourceDuration)
        {
            yield return new WaitForSeconds(sourceDuration);

            if (audioSource != null)
            {
                m_playingSoundsList.Remove(audioSource.clip.name);

                m_soundsSource.Remove(audioSource);
                Destroy(audioSource.gameObject);
            }
        }

        /// <summary>
        /// Duration in seconds equals the current volume, e.g. fading from 0.6 takes 0.6 s; the
        /// coroutine is returned so callers can stop it.
        /// </summary>
        Coroutine FadeOut(AudioSource audioSource, int speed = 1, Action onFinish = null)
        {
            float duration = Mathf.Abs(0.0f - audioSource.volume);

            return StartCoroutine(ChangeVolume(audioSource, 0.0f, duration, onFinish));
        }

        /// <summary>
        /// Duration equals the distance to the profile music volume, e.g. 0.2 to 0.8 takes 0.6 s.
        /// </summary>
        void FadeIn(AudioSource audioSource, int speed = 1, Action onFinish = null)
        {
            float targetVolume = Singleton<ApplicationContainer>.Instance.DataBaseHolder.Profiles.CurrentProfile.MusicVolume;
            float duration = Mathf.Abs(targetVolume - audioSource.volume);

            StartCoroutine(ChangeVolume(audioSource, targetVolume, duration, onFinish));
        }

        /// <summary>
        /// Each frame sets the volume before adding Time.deltaTime, so the first frame keeps the
        /// start volume; onFinish runs only once the destination is set.
        /// </summary>
        IEnumerator ChangeVolume(AudioSource audioSource, float destinationValue, float duration, Action onFinish)
        {
            float movingTime = 0;
            float start = audioSource.volume;

            // A fade of no length skips the loop; the last step is set after it, so the fade ends
            // exactly at destinationValue.
            while (movingTime < duration)
            {
                audioSource.volume = Mathf.Lerp(start, destinationValue, movingTime / duration);
                movingTime += Time.deltaTime;

                yield return null;
            }
            audioSource.volume = destinationValue;

            onFinish?.Invoke();
        }

        /// <summary>
        /// Does not stop a running fade, which keeps writing its own values over this one.
        /// </summary>
        public void SetMusicVolume(float value)
        {
            m_musikSource.volume = value;
        }

        /// <summary>
        /// Only sources already alive change; later ones read the profile's sound volume when
        /// created.
        /// </summary>
        public void SetSoundVolume(float value)
        {
            foreach (AudioSource source in m_soundsSource)
                source.volume = value;

            foreach (AudioSource source in m_ambientsSource)
                source.volume = value;
        }

        /// <summary>
        /// Takes the bare clip name as stored, not a path as the Stop methods accept.
        /// </summary>
        public bool IsPlaying(string soundName)
        {
            return m_playingSoundsList.Contains(soundName);
        }

        private void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                if (m_musikSource.clip != null && m_musicIsPlayed)
                    m_musikSource.Pause();

                foreach (AudioSource source in m_ambientsSource)
                    source.Pause();

                foreach (AudioSource source in m_soundsSource)
                    source.Pause();
            }
            else
            {
                if (m_musikSource.clip != null && m_musicIsPlayed)
                    m_musikSource.Play();

                foreach (AudioSource source in m_ambientsSource)
                    source.Play();

                foreach (AudioSource source in m_soundsSource)
                    source.Play();
            }
        }
    }
}
