/*
 * Links a pipe segment to the Peplet it belongs to and, when another segment's trigger collider
 * touches it, records which Peplet that neighbour belongs to; ActiveColoder switches the segment's
 * own BoxCollider2D on or off.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Pepline
{
  public class PepletElement : MonoBehaviour
  {
    [SerializeField]
    private BoxCollider2D m_colider;
    [SerializeField]
    private bool m_isRotate;
    [SerializeField]
    private Peplet m_myPeplet;

    public List<Collider2D> usedColliders = new List<Collider2D>();
    /// <summary>
    /// Set by OnTriggerEnter2D or through the property; it keeps the last Peplet touched and is not
    /// cleared when contact ends.
    /// </summary>
    private Peplet m_triggerPeplet;

    public bool IsRotate
    {
      get
      {
        return this.m_isRotate;
      }
      set
      {
        this.m_isRotate = value;
      }
    }

    public Peplet MyPeplet
    {
      get
      {
        return this.m_myPeplet;
      }
    }

    public Peplet triggerPeplet
    {
      get
      {
        return this.m_triggerPeplet;
      }
      set
      {
        this.m_triggerPeplet = value;
      }
    }

    private void OnTriggerEnter2D(Collider2D coll)
    {
      if ((UnityEngine.Object) coll.GetComponent<PepletElement>() != (UnityEngine.Object) null)
        this.m_triggerPeplet = coll.GetComponent<PepletElement>().MyPeplet;
    }

    public void ActiveColoder(bool active)
    {
      this.m_colider.enabled = active;
    }
  }
}
