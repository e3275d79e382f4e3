/*
 * A speaker with a scene object that can be placed, brought in and out, highlighted and
 * normalized.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Core.Storyline
{
    public interface ISpeaker
    {
        string SpeakerID { get; }
        Vector3 PositionIn { get; }
        /// <summary>
        /// Lowercase like Component.gameObject, which a MonoBehaviour already has.
        /// </summary>
        GameObject gameObject { get; }

        void Initialize();
        void SetUpPosition(int position);
        void GoIn(bool isVisible = false);
        void GoOut(Action onMiddle = null);
        void Normalize(Action onFinish = null);
        void Highlight();
    }
}
