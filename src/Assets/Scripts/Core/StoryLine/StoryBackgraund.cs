/*
 * Backdrop for a story location. When enabled, it starts the location's music and ambient loops
 * unless the dialog black screen is up, and it subscribes to the ambient on/off event. On the
 * location's first visit it fades the name label in and out, then records that visit in game state
 * so the label stays hidden on later visits. InitBackgraund is called separately with a line ID to
 * hide that line's objects and to size the label to the screen's aspect ratio. Subclasses can
 * override the enable, init and event hooks.
 */
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Core.Storyline
{
    public class StoryBackgraund : MonoBehaviour
    {
        [SerializeField] protected string m_locationName;
        [SerializeField] protected AudioClip m_musicClip;
        [SerializeField] protected List<AudioClip> m_audiosSet;
        [SerializeField] private PrefabListContainer m_objectsList;

        [SerializeField] protected TextMeshPro m_locationNameLabel;

        protected virtual void OnEnable()
        {
          
            // While the black screen is up, nothing plays here; playback then depends on the
            // ambient event subscribed just below.
            if (!ApplicationContainer.Instance.UIController.DialogBlackScreenActive)
            {
                PlayAmbient();
            }
            InitEvent();

            // The key is built from the location name, so "forest" gives location_forest_showname.
            // Only the key's presence is checked, not the value stored under it.
            var showed =
                ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(string.Format("location_{0}_showname",
                    m_locationName));

            if (!showed)
            {
                if (m_locationNameLabel != null)
                {
                    // Starts the label fully transparent so that the fade-in begins from
                    // invisible.
                    m_locationNameLabel.color = new Color(1, 1, 1, 0);
                    ShowLocationName();
                }

                // The visit is recorded even when there is no label, so the name is never shown
                // for this location later.
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(
                    string.Format("location_{0}_showname", m_locationName), 1);
            }
            else if (m_locationNameLabel != null)
            {
                // On repeat visits the label is kept transparent and no fade runs.
                m_locationNameLabel.color = new Color(1, 1, 1, 0);
            }
        }


        public virtual void InitBackgraund(string lineID)
        {
            if (m_objectsList != null)
            {
                // Initialize runs before the lookup each time, so the container is ready when it
                // is indexed by line ID.
                m_objectsList.Initialize();

                if (m_objectsList.ContainsKey(lineID))
                {
                    // Every object listed under this line ID is deactivated; an ID with no entry
                    // leaves all objects as they are.
                    foreach (GameObject obj in m_objectsList[lineID])
                    {
                        obj.SetActive(false);
                    }
                }
            }

            if (m_locationNameLabel != null)
            {
                // Width is 9 times the aspect ratio and height is unchanged, so a 16:9 ratio of
                // about 1.78 gives a width of 16.
                m_locationNameLabel.rectTransform.sizeDelta = new Vector2(
                    9*ApplicationContainer.Instance.AspectRatio,
                    m_locationNameLabel.rectTransform.sizeDelta.y);
            }
        }

        protected virtual void InitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnDialogBackAmbientSetActiveEvent += OnSetAmbientActive;
        }

        protected virtual void UnInitEvent()
        {
            ApplicationContainer.Instance.EventHolder.OnDialogBackAmbientSetActiveEvent -= OnSetAmbientActive;
        }

        protected void OnSetAmbientActive(bool value)
        {
            if (value)
            {
                PlayAmbient();
            }
            else
            {
                StopAmbient();
            }
        }

        /// <summary>
        /// Chains three steps through completion callbacks: a fade to full alpha over 0.6 s, a 1.8
        /// s hold, then a fade to zero over 0.6 s, about 3 s in total.
        /// </summary>
        private void ShowLocationName()
        {
            StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.Fade(m_locationNameLabel, 1, 0.6f,
                () =>
                {
                    StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.WaitFor(1.8f, () =>
                    {
                        StartCoroutine(ApplicationContainer.Instance.Utility.TransformAnimation.Fade(
                            m_locationNameLabel, 0 , 0.6f));
                    }));
                }));
        }

        protected void PlayAmbient()
        {
            // Stops any current music first, so with no clip assigned the location is left without
            // music.
            ApplicationContainer.Instance.AudioController.StopMusic();

            if (m_musicClip != null)
            {
                ApplicationContainer.Instance.AudioController.PlayMusic(m_musicClip);
            }

            foreach (AudioClip clip in m_audiosSet)
            {
                ApplicationContainer.Instance.AudioController.PlayAmbient(clip);
            }
        }


        /// <summary>
        /// Stops only the ambient clips; the music started by PlayAmbient keeps playing.
        /// </summary>
        protected void StopAmbient()
        {
            foreach (AudioClip clip in m_audiosSet)
            {
                ApplicationContainer.Instance.AudioController.StopAmbient(clip);
            }
        }
    }
}
