/*
 * Shows up to three localized lines, each looked up under a Dialog/ key, and reveals them one
 * after another before closing itself. Initialize must run before Show, since Show reads the
 * stored keys to pick its sequence. Show stops music and background ambience, plays a sound,
 * reveals each line m_animduration seconds after the previous one, then waits m_waitingTime and
 * raises the close event. Close runs the caller's callback, destroys the object and restores music
 * and ambience.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.UI.Window;
using System.Collections;
using TMPro;
using UnityEngine;

public class BlackScreen : InfoWindow
{
    [SerializeField]
    private TextMeshProUGUI m_label1;
    [SerializeField]
    private TextMeshProUGUI m_label2;
    [SerializeField]
    private TextMeshProUGUI m_label3;
    [SerializeField]
    private TextMeshProUGUI m_labelBig;
    private string m_key1;
    private string m_key2;
    private string m_key3;
    /// <summary>
    /// Seconds between revealing one line and the next. Each line appears at once when its alpha
    /// goes from 0 to 1, with no fade.
    /// </summary>
    private float m_animduration = 1.5f;
    /// <summary>
    /// Seconds to hold after the last line; each Initialize overwrites it with its waiting
    /// argument.
    /// </summary>
    private float m_waitingTime = 2f;

    /// <summary>
    /// Single-line form: only the second slot is used, and key being null leaves every line
    /// hidden.
    /// </summary>
    public void Initialize(string key, System.Action onFinish, float waiting = 3)
    {
        m_onClose = onFinish;
        m_label1.gameObject.SetActive(false);
        m_waitingTime = waiting;

        if (key != null)
        {
            var text = I2.Loc.LocalizationManager.GetTranslation("Dialog/" + key);
            // Short text goes in the regular second label; text of 70 or more characters hides
            // that label and uses the big label instead.
            if (text.Length < 70)
            {
                m_label2.text = text;
            }
            else
            {
                m_label2.gameObject.SetActive(false);
                m_labelBig.gameObject.SetActive(true);
                m_labelBig.text = text;
            }
            m_key2 = key;
        }
        else
        {
            m_label2.gameObject.SetActive(false);
        }

        m_label3.gameObject.SetActive(false);
    }

    public void Initialize(string key1, string key2, string key3, System.Action onFinish, float waiting = 2)
    {
        m_onClose = onFinish;
        m_label1.text = I2.Loc.LocalizationManager.GetTranslation("Dialog/" + key1);
        m_key1 = key1;
        m_waitingTime = waiting;
        if (key2 != null)
        {
            m_label2.text = I2.Loc.LocalizationManager.GetTranslation("Dialog/" + key2);
            m_key2 = key2;
        }
        else
        {
            m_label2.gameObject.SetActive(false);
        }

        if (key3 != null)
        {
            m_label3.text = I2.Loc.LocalizationManager.GetTranslation("Dialog/" + key3);
            m_key3 = key3;
        }
        else
        {
            m_label3.gameObject.SetActive(false);
        }
    }

    public override void Show()
    {
        base.Show();
        Singleton<ApplicationContainer>.Instance.AudioController.StopMusic();
        Singleton<ApplicationContainer>.Instance.EventHolder.DialogBackAmbientSetActive(false);
        Singleton<ApplicationContainer>.Instance.AudioController.PlaySound("Story/SoundEffect/Day_Begin_End");
        if (m_key1 != null)
        {
            m_label1.color = new Color(1, 1, 1, 1f);
            if (m_key2 != null)
            {
                m_label2.color = new Color(1, 1, 1, 0f);
                StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.WaitFor(m_animduration, delegate ()
                {
                    m_label2.color = new Color(1, 1, 1, 1f);
                    if (m_key3 != null)
                    {
                        m_label3.color = new Color(1, 1, 1, 0f);
                        StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.WaitFor(m_animduration, delegate ()
                        {
                            m_label3.color = new Color(1, 1, 1, 1f);
                            StartCoroutine(Wait(m_waitingTime, OnEnd));
                        }));
                    }
                    else
                    {
                        StartCoroutine(Wait(m_waitingTime, OnEnd));
                    }
                }));
            }
            else
            {
                StartCoroutine(Wait(m_waitingTime, OnEnd));
            }
        }
        else
        {
            m_label2.color = new Color(1, 1, 1, 0f);
            StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.WaitFor(m_animduration, delegate ()
            {
                m_label2.color = new Color(1, 1, 1, 1f);
                if (m_key3 != null)
                {
                    m_label3.color = new Color(1, 1, 1, 0f);
                    StartCoroutine(Singleton<ApplicationContainer>.Instance.Utility.TransformAnimation.WaitFor(m_animduration, delegate ()
                    {
                        m_label3.color = new Color(1, 1, 1, 1f);
                        StartCoroutine(Wait(m_waitingTime, OnEnd));
                    }));
                }
                else
                {
                    StartCoroutine(Wait(m_waitingTime, OnEnd));
                }
            }));
        }
    }

    /// <summary>
    /// Only raises the close event; m_onClose runs later, in Close.
    /// </summary>
    private void OnEnd()
    {
        Singleton<ApplicationContainer>.Instance.EventHolder.OnWindowClose(this);
    }

    private IEnumerator Wait(float time, System.Action onfinish)
    {
        yield return new WaitForSeconds(time);

        if (onfinish != null)
        {
            onfinish();
        }
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the music and ambience calls after
    /// it still run, after the caller's callback.
    /// </summary>
    public override void Close()
    {
        base.Close();
        if (m_onClose != null)
        {
            m_onClose();
        }
        Destroy(gameObject);
        Singleton<ApplicationContainer>.Instance.AudioController.ResumeMusic();
        Singleton<ApplicationContainer>.Instance.EventHolder.DialogBackAmbientSetActive(true);
    }

}
