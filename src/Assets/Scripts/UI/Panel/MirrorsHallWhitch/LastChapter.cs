/*
 * A chapter tile with several bug and crystal decorations instead of one pair. In story progress
 * it hides every bug and its glow. For each crystal index it shows the glowing crystal if the
 * hidden-object chapter of that index has a CHAPTER_END key, and the plain crystal otherwise. Data
 * loading and click handling are inherited from Chapter.
 */
namespace Assets.Scripts.UI.Panel.MirrorsHallWhitch
{
    using Assets.Scripts.System.Application;
    using global::System;
    using global::System.Collections.Generic;
    using UnityEngine.UI;

    public class LastChapter : Chapter
    {
        [UnityEngine.SerializeField]
        private List<Image> m_bugs;
        [UnityEngine.SerializeField]
        private List<Image> m_bugsGlow;
        [UnityEngine.SerializeField]
        private List<Image> m_cristals;
        [UnityEngine.SerializeField]
        private List<Image> m_cristalsGlow;

        public LastChapter()
        {
        }

        public override void Initialize()
        {
            // Replaces Chapter.Initialize without calling it, so the base class's single bug and
            // crystal images are left untouched.
            this.InitData();
            if (Singleton<ApplicationContainer>.Instance.DataBaseHolder.LevelDataController.CurrentProgresType == ProgresType.Story)
            {
                this.ShowHideBorderElenments(this.m_bugs, false);
                this.ShowHideBorderElenments(this.m_bugsGlow, false);
                this.ShowHideCristalls();
            }
        }

        private void ShowHideBorderElenments(List<Image> colection, bool visible)
        {
            foreach (Image image in colection)
            {
                image.gameObject.SetActive(visible);
            }
        }

        private void ShowHideCristalls()
        {
            // The crystal index itself is used as the chapter number in the key, starting from 0.
            // m_cristals needs at least as many entries as the glow list.
            for (int i = 0; i < this.m_cristalsGlow.Count; i++)
            {
                this.m_cristalsGlow[i].gameObject.SetActive(Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.CHAPTER_END + ProgresType.HiddenObject.ToString() + i));
                this.m_cristals[i].gameObject.SetActive(!Singleton<ApplicationContainer>.Instance.DataBaseHolder.GameState.HasKey(Singleton<ApplicationContainer>.Instance.GlobalConst.CHAPTER_END + ProgresType.HiddenObject.ToString() + i));
            }
        }
    }
}
