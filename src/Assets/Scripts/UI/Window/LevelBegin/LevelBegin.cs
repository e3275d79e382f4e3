/*
 * Intro banner shown when a level starts. SetData stores a finish callback and builds one of two
 * layouts. For the "bot" type it shows a versus panel with a bot avatar and the current profile's
 * avatar. For any other type it shows a main image for the type and up to three sub-mode icons.
 * Show plays a sound, then chains a scale-in, a hold on the timer created in Initialize and a
 * scale-out, after which the stored callback runs and the window asks to be closed. GetSprite
 * turns type and sub-mode names into sprites from the two serialized lists by fixed index.
 */
using Assets.Scripts.System.Application;
using Assets.Scripts.System.Tools;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Window.LevelBegin
{
    public class LevelBegin : ObjectWindow
    {
        [SerializeField]
        private GameObject m_versusMod;
        [SerializeField]
        private Image m_playerAvatar;
        [SerializeField]
        private Image m_enemyAvatar;
        [SerializeField]
        private Image m_mainImage;
        [SerializeField]
        private List<Image> m_subMods;
        [SerializeField]
        private GameObject m_backSubMods;
        [SerializeField]
        private List<Sprite> m_listMainImage;
        [SerializeField]
        private List<Sprite> m_subModsImage;

        /// <summary>
        /// Created once in Initialize and reused on every Show to time the hold between scale-in
        /// and scale-out.
        /// </summary>
        private Timer m_timer;
        /// <summary>
        /// Set by SetData and invoked at the end of the scale-out. It stays set until the next
        /// SetData call.
        /// </summary>
        private Action OnCloseWindow;

        public override void Initialize()
        {
            base.Initialize();

            // Keeps repeated Initialize calls from adding a second timer.
            if (m_timer == null)
            {
                m_timer = AddTimer();
            }
        }

        public void SetData(string type, List<string> subSprite, Action onFinish)
        {
            OnCloseWindow = onFinish;
            // In bot mode subSprite[0] holds the bot avatar index as text, not a sprite name.
            if (type == "bot")
            { 
                m_backSubMods.gameObject.SetActive(false);
                m_mainImage.gameObject.SetActive(false);
                m_versusMod.SetActive(true);

                int index = 0;
                // TryParse leaves index at 0 when the text does not parse, and the range check
                // resets out-of-range values. For example, "7" with five bot avatars becomes 0.
                int.TryParse(subSprite[0], out index);
                if (index < 0 || index >= ApplicationContainer.Instance.UIController.BotAvatars.Count)
                {
                    index = 0;
                }
                m_enemyAvatar.sprite = ApplicationContainer.Instance.UIController.BotAvatars[index];
                m_playerAvatar.sprite = ApplicationContainer.Instance.UIController.PlayerAvatars[ApplicationContainer.Instance.DataBaseHolder.Profiles.CurrentProfile.AvatarIndex];
            }
            else
            {
                m_mainImage.gameObject.SetActive(true);
                m_versusMod.SetActive(false);

                if (subSprite.Count <= 0)
                {
                    m_backSubMods.gameObject.SetActive(false);
                }
                else
                {
                    // Re-enabling every slot first undoes slots hidden by an earlier SetData call.
                    // Each layout then hides only what it does not use: one name uses the middle
                    // slot 1, two names use the outer slots 0 and 2, and three fill every slot.
                    ShowAllSubImages();
                    m_backSubMods.gameObject.SetActive(true);
                    if (subSprite.Count == 1)
                    {
                        m_subMods[1].sprite = GetSprite(subSprite[0]);
                        m_subMods[1].preserveAspect = true;

                        m_subMods[0].gameObject.SetActive(false);
                        m_subMods[2].gameObject.SetActive(false);
                    }
                    else if (subSprite.Count == 2)
                    {
                        m_subMods[0].sprite = GetSprite(subSprite[0]);
                        m_subMods[0].preserveAspect = true;
                        m_subMods[2].sprite = GetSprite(subSprite[1]);
                        m_subMods[2].preserveAspect = true;

                        m_subMods[1].gameObject.SetActive(false);
                    }
                    else if (subSprite.Count == 3)
                    {
                        // Slot i receives the sprite for subSprite[i], so the three names appear
                        // left to right in the order given.
                        for (int i = 0; i < m_subMods.Count; i++)
                        {
                            m_subMods[i].sprite = GetSprite(subSprite[i]);
                            m_subMods[i].preserveAspect = true;
                        }
                    } 
                }
                // The main image is looked up from the type name itself; a name GetSprite does not
                // know gives a null sprite.
                m_mainImage.sprite = GetSprite(type);
                m_mainImage.preserveAspect = true;
            }
        }

        public void OnClickOk()
        {

        }

        public override void Show()
        {
            base.Show();
            ApplicationContainer.Instance.AudioController.PlaySound("Level Begin");
            // Starts at zero scale on X and Y so the scale-in grows from nothing, while Z stays 1.
            transform.localScale = new Vector3(0,0,1);
            // Each stage starts in the completion callback of the one before: a 0.8 scale-in, a 2
            // timer hold, then a 0.8 shrink to 0.01, for 3.6 in total before the callback and
            // close.
            ScaleTo(Vector2.one, 0.8f, () =>
            {
                m_timer.Init(2f, () =>
                {
                    ScaleTo(new Vector3(0.01f, 0.01f, 1), 0.8f, () =>
                    {
                        // The caller's callback runs before the window-close event is raised.
                        if (OnCloseWindow != null)
                        {
                            OnCloseWindow();
                        }
                        ApplicationContainer.Instance.EventHolder.OnWindowClose(this);
                    });
                });
            });
        }

        /// <summary>
        /// Makes every sub-mode slot visible so SetData can then hide the ones its layout leaves
        /// empty.
        /// </summary>
        private void ShowAllSubImages()
        {
            foreach(Image image in m_subMods)
            {
                image.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Game type names index m_listMainImage, while sub-mode and match-three element names
        /// index m_subModsImage. The indexes must match the order of the sprites assigned to those
        /// lists. The three outsider variants share one sprite, and any unknown name returns null.
        /// </summary>
        private Sprite GetSprite(string type)
        {
            switch (type)
            {
                case "pairs":
                    return m_listMainImage[0];
                case "tripples":
                    return m_listMainImage[1];
                case "blackwhite":
                    return m_listMainImage[2];
                case "heap":
                    return m_listMainImage[3];
                case "tripplespairs":
                    return m_listMainImage[4];
                case "bigsmall":
                    return m_listMainImage[5];
                case "halves":
                    return m_listMainImage[6];
                case "memory":
                    return m_listMainImage[7];
                case "pepline":
                    return m_listMainImage[8];
                case "outsider":
                case "outsiderHard":
                case "outsiderEasy":
                    return m_listMainImage[11];
                case "isBW":
                    return m_subModsImage[0];
                case "isDouble":
                    return m_subModsImage[1];
                case "isBomb":
                    return m_subModsImage[2];
                case "isLeaves":
                    return m_subModsImage[3];
                case "isColor":
                    return m_subModsImage[4];
                case "isMoving":
                    return m_subModsImage[5];
                case "isStaying":
                    return m_subModsImage[6];
                case "associations":
                    return m_listMainImage[10];
                case "associativeSeries":
                        return m_listMainImage[12];
                case "matchthree":
                    return m_listMainImage[9];
                case "M3_Chip_Blue":
                    return m_subModsImage[7];
                case "M3_Chip_Green":
                    return m_subModsImage[8];
                case "M3_Chip_Purple":
                    return m_subModsImage[9];
                case "M3_Chip_Red":
                    return m_subModsImage[10];
                case "M3_Chip_White":
                    return m_subModsImage[11];
                case "M3_Chip_Yellow":
                    return m_subModsImage[12];
                case "M3_Anchor":
                    return m_subModsImage[13];
                case "M3_Grass_1":
                    return m_subModsImage[14];
                case "M3_Gnome":
                    return m_subModsImage[15];
                case "M3_Box_2":
                    return m_subModsImage[16];
                case "M3_Ice_1":
                    return m_subModsImage[17];
                case "M3_Slim":
                    return m_subModsImage[18];
                case "M3_Darkness":
                    return m_subModsImage[19];
                case "M3_Clouds":
                    return m_subModsImage[20];
                case "M3_Freak":
                    return m_subModsImage[21];
                case "M3_Rock_Ore_2":
                    return m_subModsImage[22];
                case "isCard":
                    return m_subModsImage[23];
                case "isBoxes":
                    return m_subModsImage[24];
                case "isSiluet":
                    return m_subModsImage[25];
                case "isWord":
                    return m_subModsImage[26];
                case "M3_Carton_Box_1":
                    return m_subModsImage[27];
                case "M3_Carton_Box_2":
                    return m_subModsImage[28];
                case "M3_Carton_Box_3":
                    return m_subModsImage[29];
                case "M3_Balloon_Target":
                    return m_subModsImage[30];
                default:
                    return null;
            }
        }
    }
}
