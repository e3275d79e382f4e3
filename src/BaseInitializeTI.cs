/*
 * Base for inspection object scripts. It provides an overridable Initialize, a delayed-callback
 * timer run as a coroutine on this component, and a helper that holds an action until the
 * goggles-off animation finishes whenever the goggles are on.
 */
using Assets.Scripts.Core.Level.ToolsInspection.ObjectScripts;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;
using DG.Tweening;
using DG.Tweening.Plugins.Core.PathCore;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BaseInitializeTI : MonoBehaviour
{
    [SerializeField]
    protected Vector3 m_rotateForAnim = Vector3.zero;

    public virtual void Initialize()
    {
        // Override this method for initialize 
    }
    protected void PlayFinishGogglesAnimation(Action finishAction)
    {
        if (ApplicationContainer.Instance.ToolsInspectionController.GogglesOn.gameObject.activeSelf)
        {
            ApplicationContainer.Instance.UIController.IngamePanel.OnChangeCursorTI();
            

            // Assignment replaces any callback set earlier, so while the goggles are on, only the
            // latest finishAction runs.
            ApplicationContainer.Instance.ToolsInspectionController.GogglesOff.OnFinishDontDestroy = () => {
                finishAction();
            };
        }
        else
            finishAction();
    }

    protected void SetTimer(float time, Action done)
    {
        // The coroutine belongs to this component, so deactivating its GameObject or destroying it
        // cancels the pending callback.
        StartCoroutine(Timer(time, done));
    }
    IEnumerator Timer(float time, Action done)
    {
        yield return new WaitForSeconds(time);
        if (done != null) done();
    }
}
