/*
 * Relays Animator events to code. Animation clips call these public methods by name, and each one
 * invokes whichever Action another script has assigned, skipping it when it is null. The finish
 * handlers then also remove objects: this one, a preset object, or this one through ObjectCreator.
 */
using System;
using UnityEngine;
using DG.Tweening;

namespace Assets.Scripts.System.Tools {
    using Assets.Scripts.System.Application;
    using global::System.Linq;

    public class AnimationEventHolder : MonoBehaviour {
        public Action OnFinish;
        public Action OnTimeTrigger;
        public Action OnChangeImage;
        public Action OnFinishDontDestroy;
        public Action OnPlaySound;

        [SerializeField]
        private GameObject m_destroingObject;

        public void Play(string name) {
            this.GetComponent<Animator>().Play(name);
        }

        public void FinishDontDestroy () {
            if (this.OnFinishDontDestroy != null) {
                this.OnFinishDontDestroy();
            }
        }

        public void OnFinishAnim () {
            if (this.OnFinish != null) {
                this.OnFinish();
            }
            // The callback runs first, while the object still exists. Unity's Destroy takes effect
            // at the end of the frame.
            Destroy(this.gameObject);
        }

        public void OnFinishDestroyPresetObject() {
            if (this.OnFinish != null) {
                this.OnFinish();
            }
            // Removes the object assigned in the inspector rather than this one, so the holder can
            // outlive it.
            Destroy(this.m_destroingObject);
        }

        public void Restart () {
            // Rebind returns the Animator to its default state, which replays the animation from
            // the start.
            this.GetComponent<Animator>().Rebind();
        }

        public void OnTimeTriggerAnim () {
            if (this.OnTimeTrigger != null) {
                this.OnTimeTrigger();
            }
        }

        public void OnChangeImageInCard () {
            if (this.OnChangeImage != null) {
                this.OnChangeImage();
            }
        }

        public void OnFinishRainbowAnimation () {
            if (this.OnFinish != null) {
                this.OnFinish();
            }
            ObjectCreator<GameObject>.DestroyObjects(this.gameObject, false);
        }

        public void OnPressDown () {
            Singleton<ApplicationContainer>.Instance.EventHolder.OnCryptwriterPressDown();
        }

        public void PlaySound() {
            if(this.OnPlaySound != null) {
                this.OnPlaySound.Invoke();
            }
        }
    }
}
