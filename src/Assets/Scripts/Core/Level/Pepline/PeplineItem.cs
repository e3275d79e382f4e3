/*
 * Drives one rotatable pipe tile built from several Peplet parts. Initialize marks the tile as
 * start, finish or mix from its type, colours every part and subscribes Destroy to the shared
 * destroy event. A click rotates the tile by -90 degrees about z and counts quarter turns from 0
 * to 3 in m_currentRotation. The other methods pass check, reset and colour work on to each part.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.System.Application;
using DG.Tweening;
using UnityEngine;

namespace Assets.Scripts.Core.Level.Pepline
{
  public class PeplineItem : LevelItem
  {
    [SerializeField]
    private List<Peplet> m_pepletElement;
    [SerializeField]
    private bool m_isStart;
    [SerializeField]
    private bool m_isFinish;
    [SerializeField]
    private bool m_isMix;
    [SerializeField]
    private PepletsType m_curentPepletType;
    [SerializeField]
    private int m_currentRotation;
    [SerializeField]
    private SpriteRenderer m_becgraund;

    private int m_colorCount;
    private bool m_isCheck;

    public Func<PeplineItem, bool> CheckedElement;

    public List<Peplet> Elements
    {
      get
      {
        return this.m_pepletElement;
      }
    }

    public bool IsStart
    {
      get
      {
        return this.m_isStart;
      }
      set
      {
        this.m_isStart = value;
      }
    }

    public bool IsFinish
    {
      get
      {
        return this.m_isFinish;
      }
      set
      {
        this.m_isFinish = value;
      }
    }

    public bool IsMix
    {
      get
      {
        return this.m_isMix;
      }
      set
      {
        this.m_isMix = value;
      }
    }

    public bool IsCheck
    {
      get
      {
        return this.m_isCheck;
      }
      set
      {
        this.m_isCheck = value;
      }
    }

    public int ColorCount
    {
      get
      {
        return this.m_colorCount;
      }
      set
      {
        this.m_colorCount = value;
      }
    }

    public override void Initialize(Sprite sprite, PepletsType elementType, Color32 color)
    {
      // Moves the background to the tile's parent, so it is no longer a child of the rotating
      // transform; Destroy moves it back.
      this.m_becgraund.transform.parent = this.transform.parent;

      m_curentPepletType = elementType;
      if (m_curentPepletType == PepletsType.Peplet0)
        m_isStart = true;
      if (m_curentPepletType == PepletsType.Peplet5)
        m_isFinish = true;
      if (m_curentPepletType == PepletsType.Peplet4)
        m_isMix = true;

      foreach (var pep in m_pepletElement)
        pep.Initialize(color);

      ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent += (Action) Destroy;
    }

    public override void OnMouseDown()
    {
      ApplicationContainer.Instance.EventHolder.OnPepletClick();

      // With int bounds Random.Range excludes the maximum, so rnd is 1, 2 or 3, giving for example
      // pipeline/Pipes_tube_spin2.
      int rnd = UnityEngine.Random.Range(1, 4);
      ApplicationContainer.Instance.AudioController.PlaySound(string.Format("pipeline/Pipes_tube_spin{0}", rnd));

      // While the game state has no key for the tutorial step number plus 51, a click also closes
      // the current tutorial step and resumes the pipeline timer.
      if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER
                                                                         + 51))
      {
        ApplicationContainer.Instance.EventHolder.OnCloseStep();
        ApplicationContainer.Instance.EventHolder.OnResumePipelineTimer();
      }

      ApplicationContainer.Instance.EventHolder.OnRotatePepletStart();
      
      TempColor();
      // The collider stays off until the rotation callback runs, so clicks during the 0.3 second
      // turn cannot start a second rotation.
      var coll = GetComponent<BoxCollider>();
      coll.enabled = false;
      // The tile is enlarged and moved one unit lower on z while it turns; the callback undoes
      // both changes.
      transform.localScale           = new Vector3(1.1f, 1.1f, 1f);
      transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z - 1f);
      RotateBy(new Vector3(0f, 0f, -90f), 0.3f, () =>
      {
        m_currentRotation++;
        if (m_currentRotation == 4)
        {
          m_currentRotation = 0;
        }
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z + 1f);
        transform.localScale    = Vector3.one;
        ApplicationContainer.Instance.EventHolder.OnRotatePeplet();
        coll.enabled = true;
      });
    }

    public void SetRotate(float angleFloat)
    {
      // Maps a fraction of a full turn to a quarter count, for example 0.5 gives 2; any other
      // value leaves m_currentRotation unchanged.
      if (angleFloat == 0f)
        m_currentRotation = 0;
      if (angleFloat == 0.25f)
        m_currentRotation = 1;
      if (angleFloat == 0.5)
        m_currentRotation = 2;
      if (angleFloat == 0.75)
        m_currentRotation = 3;
    }

    public void ScipRotate()
    {
      foreach (var pep in m_pepletElement)
        pep.SetRotate(false);
    }

    private void TempColor()
    {

      foreach (var pep in m_pepletElement)
      {
        pep.StartRotate();
      }
    }

    public void ChekElements(PeplineItem prewItem)
    {
      // A tile that is already checked returns at once, so each tile is checked only once until
      // IsCheck is cleared.
      if (m_isCheck)
        return;

      m_isCheck = true;

      foreach (var ele in m_pepletElement)
        ele.ChetTriger(ele);
    }

    public void InitDefaults()
    {
      foreach (var ele in m_pepletElement)
      {
        ele.InitDefaults();
        ele.ActiveColider(false);
      }
    }

    public void TurnOnColliders()
    {
      foreach (var ele in m_pepletElement)
        ele.ActiveColider(true);
    }

    public void ResetColor()
    {
      foreach (var ele in m_pepletElement)
      {
        // Only inactive parts are cleared to a default Color32 with all components zero; active
        // parts keep their colour.
        if (ele.isActive)
          continue;

        ele.CurrentColor = new Color32();
      }
    }

    public void SetFluidColor()
    {
      // Copies each inactive part's CurrentColor onto its fluid renderer, skipping active parts as
      // ResetColor does.
      foreach (var ele in m_pepletElement)
      {
        if (ele.isActive)
          continue;

        ele.Fluid.color = ele.CurrentColor;
      }
    }

    private void Destroy()
    {
      // Putting the background back under this object means DestroyObject removes it together with
      // the tile.
      this.m_becgraund.transform.parent = this.transform;
      ApplicationContainer.Instance.EventHolder.OnDestroyItemEvent -= (Action) Destroy;
      UnityEngine.Object.DestroyObject((UnityEngine.Object) this.gameObject);
    }
  }
}
