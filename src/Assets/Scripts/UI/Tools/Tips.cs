/*
 * Displays a timed tip. Initialize picks the avatar by the level controller's current progress
 * type, sets the text and starts a coroutine that subtracts each frame's delta time from m_time (3
 * seconds). When the time reaches zero it calls onFinish if one was given and destroys the tip's
 * game object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Tools
{
  public class Tips : MonoBehaviour
  {
    public void Initialize(string message, Action onFinish)
    {
      // The progress type is cast to an index, so m_avatarTextures needs an entry for each value
      // it can take.
      this.m_avatar.sprite = this.m_avatarTextures[(int) ApplicationContainer.Instance.DataBaseHolder.LevelDataController.CurrentProgresType];
      this.m_message.text = message;
      this.SetTimer(onFinish);
    }

    private void SetTimer(Action onFinish)
    {
      base.StartCoroutine(this.Timetik(onFinish));
    }

    private IEnumerator Timetik(Action onfinish)
    {
      var isStart = true;
      while (isStart)
      {
        m_time += -Time.deltaTime;
        if (m_time <= 0f)
        {
          isStart = false;
          onfinish?.Invoke();

          Destroy(gameObject);
        }
        yield return null;
      }

      yield break;
    }

    [SerializeField]
    private Image m_avatar;

    [SerializeField]
    private Text m_message;

    [SerializeField]
    private List<Sprite> m_avatarTextures;

    private float m_time = 3f;
  }
}
