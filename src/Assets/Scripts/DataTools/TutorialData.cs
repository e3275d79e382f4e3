/*
 * Settings for one tutorial step: target objects, depth, flags for the arrow and OK button, texts
 * and indexes, a layer name and a callback to run when the step finishes.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using UnityEngine;

namespace Assets.Scripts.DataTools
{
  public class TutorialData
  {
    public TutorialData()
    {}
    /// <summary>
    /// Backing field for Layer, so Layer reads "Default" until a caller sets it. Texts and Indexes,
    /// by contrast, stay null until assigned.
    /// </summary>
    private string m_layer = "Default";
    
    public GameObject[] objects{get;set;}
    public float Z { get; set; }
    public bool IsArrow{get;set;}
    public bool NeedOkBtn{get;set;}
    public List<string> Texts{get;set;}
    public List<int> Indexes{get;set;}
    public string Layer{get{return m_layer;} set{m_layer = value;}}
    public Action Onfinish{get;set;}
    private ShowTutorialWindow TypeWindow{get;set;}
    public bool IsHidPanel{get;set;}
    public int IndexArrow{get;set;}
    public int Step{get;set;}
  }
}
