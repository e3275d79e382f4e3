/*
 * A settable record for one placed sprite: its texture, position, Z rotation, scale, a flag and a
 * linked GameObject.
 */
using UnityEngine;

namespace Assets.Scripts.DataTools
{
  public class ItemData
  {
    public ItemData()
    {}
    public Sprite Texture{get;set;}
    public Vector3 Position{get;set;}
    public float RotationZ{get;set;}
    public Vector3 Scale{get;set;}
    public bool IsGnome{get;set;}
    public GameObject tempGO{get;set;}
  }
}
