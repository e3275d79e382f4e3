/*
 * Backs the in-game panel's event handlers: it re-enables controls as tutorial steps close, and it
 * drives the match-three task counters and the items that fly toward them. It also animates
 * silhouette cards and word constraints as they are swapped or removed, and keeps box counters,
 * the progress-bar stars and the chapter, avatar and scroll widgets in step. Most handlers share
 * serialized UI references and a few state fields. m_contrainsTotal is set only on a first-time
 * constraint update, and it bounds every later silhouette or word update. m_siluetSprites and
 * m_wordsStrings are stored before a swap animation starts, so the completion callbacks read the
 * new list. Tutorial progress is read from and written to the GameState keys formed from
 * TUTORIAL_STEP_NUMBER plus an offset.
 */
using DG.Tweening;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.Scripts.DataTools;
using Assets.Scripts.System.Application;

namespace Assets.Scripts.UI.Panel.IngamePanel
{
    public partial class IngamePanel : ObjectPanel
    {
        private void ClosePanelTutorial()
        {
            // The star-building controls (play, star menu, deck, star buy) are unlocked only once
            // at least two levels are complete. Menu and reload, below, are unlocked on every
            // call.
            if (ApplicationContainer.Instance.DataBaseHolder.LevelDataController.GetLevelCountComplete() >= 2)
            {
                m_playButton.interactable = true;
                m_playButtonNonInteractable.interactable = true;
                m_starMainMenuButton.interactable = true;
                m_deckButton.interactable = true;
                m_starBuyButton.interactable = true;
            }
            m_buttonMenu.interactable = true;
            m_buttonReload.interactable = true;

            // The reference is cleared after closing so that a later call does not close the same
            // tutorial panel again.
            if (m_tutorialPanel != null)
            {
                m_tutorialPanel.ClosePanel();
                m_tutorialPanel = null;
            }

            // Only the first branch whose step key is missing from GameState runs, so the order of
            // this chain decides which buttons a given tutorial stage re-enables. The branches for
            // offsets 155, 147, 24 and 25 also record that step, so the next close moves on to the
            // following branch.
            if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 155))
            {
                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 155, 1);
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 139))
            {
                m_buttonMenu.interactable = true;
                m_buttonReload.interactable = true;
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 144))
            {
                m_buttonMenu.interactable = true;
                m_closeNoCompleteTiButton.interactable = true;
                m_loupeButton.interactable = true;
                m_hintButtonTI.interactable = true;
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 145))
            {
                m_buttonMenu.interactable = true;
                m_closeNoCompleteTiButton.interactable = true;
                m_loupeButton.interactable = true;
                m_hintButtonTI.interactable = true;
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 146))
            {
                m_buttonMenu.interactable = true;
                m_closeNoCompleteTiButton.interactable = true;
                m_rotateButton.interactable = true;
                m_hintButtonTI.interactable = true;
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 192))
            {
                m_buttonMenu.interactable = true;
                m_closeNoCompleteTiButton.interactable = true;
                m_rotateButton.interactable = true;
                m_hintButtonTI.interactable = true;
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 147))
            {
                m_buttonMenu.interactable = true;
                m_buttonReload.interactable = true;
                m_starBuyButton.interactable = true;
                m_playButton.interactable = true;
                m_playButtonNonInteractable.interactable = true;
                m_hintButtonTI.interactable = true;
                m_closeNoCompleteTiButton.interactable = true;

                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 147, 1);
            }
            else if (ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 148) && !ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 149))
            {
                m_buttonMenu.interactable = true;
                m_buttonReload.interactable = true;
                m_starBuyButton.interactable = true;

                m_buttonMenu.interactable = true;
                m_playButton.interactable = true;
                m_playButtonNonInteractable.interactable = true;
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 24))
            {
                m_puzzleCloseButton.interactable = true;
                m_buttonHint.interactable = true;
                m_puzzleHelpButton.interactable = true;

                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 24, 1);
            }
            else if (!ApplicationContainer.Instance.DataBaseHolder.GameState.HasKey(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 25))
            {
                m_puzzleCloseButton.interactable = true;
                m_buttonHint.interactable = true;
                m_puzzleHelpButton.interactable = true;

                ApplicationContainer.Instance.DataBaseHolder.GameState.SetState(ApplicationContainer.Instance.GlobalConst.TUTORIAL_STEP_NUMBER + 25, 1);
            }
        }

        public override void Show()
        {
            base.Show();
        }

        /// <summary>
        /// Fills the match-three goal widgets from parallel arrays. tasks[0] and counts[0] must
        /// exist, and counts must be at least as long as tasks. For example, with one task sprite
        /// only the first goal is shown, and the second image and text are hidden.
        /// </summary>
        private void M3_SetTasksOnLevel(int[] counts, Sprite[] tasks)
        {
            // Marks the goals as incomplete again, since a new set of tasks is starting.
            m_goalsComplete = false;

            // The arrays are kept so that CallOutOfMoves can pass the same task sprites on later.
            m_taskCounts = counts;
            m_taskSprites = tasks;

            m_m3_TaskOneImage.sprite = tasks[0];
            m_m3_TaskOneImage.gameObject.SetActive(true);
            m_m3_TaskOneText.text = counts[0].ToString();

            if (tasks.Length > 1)
            {
                m_m3_TaskTwoImage.sprite = tasks[1];
                m_m3_TaskTwoImage.gameObject.SetActive(true);
                m_m3_TaskTwoText.gameObject.SetActive(true);
                m_m3_TaskTwoText.text = counts[1].ToString();
            }
            else
            {
                m_m3_TaskTwoImage.gameObject.SetActive(false);
                m_m3_TaskTwoText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Sends a collected item toward its goal counter and destroys it on arrival. For items
        /// that are not gnomes, a UI Image copy is placed at the item's position and rotation. For
        /// gnomes, the supplied data.tempGO object is moved directly. The object is tracked in both
        /// m_m3FlyingObjectsList and m_movingTaskObjectsList until its tween completes.
        /// </summary>
        private void M3_MakeFlyTaskItem(ItemData data, int currentCounter, Vector3 gnomeScale)
        {
            Image temp = null;
            GameObject tempGo = null;
            Vector3 endPosition = new Vector3();
            Text endPositionText = null;
            if (!data.IsGnome)
            {
                if (m_item == null)
                {
                    temp = Instantiate(m_itemObject, transform).GetComponent<Image>();
                }
                temp.sprite = data.Texture;
                temp.SetNativeSize();
                temp.transform.position = new Vector3(data.Position.x, data.Position.y, data.Position.z);
                temp.transform.rotation = Quaternion.Euler(new Vector3(0, 0, data.RotationZ));
                m_m3FlyingObjectsList.Add(temp.gameObject);
                // The copy's scale depends on gnomeScale.x. Above 0.7 it is stretched to 0.95 by
                // 1.45 and lowered by 36 units. Strictly between 0 and 0.4 it is 0.45 by 0.95 and
                // lowered by 24 units. Any other value, including 0 or 0.5, gives a uniform 0.5.
                if (gnomeScale.x > 0.7f)
                {
                    temp.transform.localScale = new Vector3(0.95f, 1.45f, 1f);
                    temp.transform.position += new Vector3(0, -36, 0);
                }
                else if (gnomeScale.x < 0.4f && gnomeScale.x > 0)
                {
                    temp.transform.localScale = new Vector3(0.45f, 0.95f, 1f);
                    temp.transform.position += new Vector3(0, -24, 0);
                }
                else
                {
                    temp.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                }
            }


            // Counter 1 targets the first goal image and counter 2 the second. Any other value
            // leaves endPosition at the zero vector.
            switch (currentCounter)
            {
                case 1:
                    endPosition = m_m3_TaskOneImage.transform.position;
                    endPositionText = m_m3_TaskOneText;
                    break;
                case 2:
                    endPosition = m_m3_TaskTwoImage.transform.position;
                    endPositionText = m_m3_TaskTwoText;
                    break;
            }

            // Gnomes always fly to the counter-one position held by the UI controller, with the
            // panel's own local z, and ignore the counter chosen above.
            if (data.IsGnome)
            {
                endPosition = new Vector3(ApplicationContainer.Instance.UIController.MatchThreeCounterOnePosition.x, ApplicationContainer.Instance.UIController.MatchThreeCounterOnePosition.y, transform.localPosition.z);
                tempGo = data.tempGO;
                m_m3FlyingObjectsList.Add(tempGo);
            }

            // The counter-change event is raised as soon as the flight starts, not when the item
            // lands.
            ApplicationContainer.Instance.EventHolder.OnM3ChangeTaskCounter(currentCounter);

            if (!data.IsGnome)
            {
                m_movingTaskObjectsList.Add(temp.gameObject);
                // On arrival the callback removes the object from both tracking lists before
                // destroying it, so OnDestroyM3Level does not later touch it through those lists.
                MoveTo(temp.transform, endPosition, () => 
                { 
                    m_movingTaskObjectsList.Remove(temp.gameObject);
                    m_m3FlyingObjectsList.Remove(temp.gameObject);
                    Destroy(temp.gameObject);
                }, 2f, 1.1f);
            }
            else
            {
                m_movingTaskObjectsList.Add(tempGo);
                MoveTo(tempGo.transform, endPosition, () =>
                {
                    m_movingTaskObjectsList.Remove(tempGo);
                    m_m3FlyingObjectsList.Remove(tempGo);
                    Destroy(tempGo.gameObject);
                }, 2f, 1.1f);
            }
        }

        
        private void ReloadPanel()
        {
            m_starBuyButton.interactable = true;
            m_buttonMenu.interactable = true;
        }

        /// <summary>
        /// coef is used directly as the Image fill amount, which Unity clamps to the range 0 to 1.
        /// </summary>
        private void RainbowProgressLineChangeSize(float coef)
        {
            m_m3_RainbowCounterProgressLine.fillAmount = coef;
        }

        /// <summary>
        /// Picks one of four sprites from m_progressBarStarts. The base index is 0 when the star is
        /// not shown and 1 when it is, and the three-star variant adds 2. Bonus levels always use
        /// the three-star pair. For example, a shown star on a normal three-star mark gives index
        /// 3, and a hidden star on a bonus level gives index 2.
        /// </summary>
        private void SetProgressBarStarSprite(Image star, bool isBonusLevel, bool isShowStar, bool isThreeStar)
        {
            if (!isBonusLevel)
            {
                if (!isShowStar)
                {
                    if (!isThreeStar)
                    {
                        star.sprite = m_progressBarStarts[0];
                    }
                    else
                    {
                        star.sprite = m_progressBarStarts[2];
                    }
                }
                else
                {
                    if (!isThreeStar)
                    {
                        star.sprite = m_progressBarStarts[1];
                    }
                    else
                    {
                        star.sprite = m_progressBarStarts[3];
                    }
                }
            }
            else
            {
                if (!isShowStar)
                {
                    star.sprite = m_progressBarStarts[2];
                }
                else
                {
                    star.sprite = m_progressBarStarts[3];
                }
            }
        }

        private void CallOutOfMoves()
        {
            // A goal counts as complete when its counter text is exactly "0", so this relies on
            // ChangeTaskCounterOnMatchThree writing plain integer strings.
            ApplicationContainer.Instance.EventHolder.OnShowOutOfMovesWindow(m_taskSprites, m_m3_TaskOneText.text == "0", m_m3_TaskTwoText.text == "0");
        }

        /// <summary>
        /// levelData is not used; the handler only moves on through FindNextLevel.
        /// </summary>
        private void LevelProgresComplete(LevelData levelData)
        {
            FindNextLevel();
        }

        private void RestartButtonChangeInteractable(bool isInteractable)
        {
            m_buttonReload.interactable = isInteractable;
        }

        /// <summary>
        /// Keeps the silhouette cards in step with the current constraint sprites. On the first
        /// call, m_contrainsTotal is set and the card count and tint are fixed: white for
        /// association level types and black otherwise. On later calls each slot, up to that total,
        /// is handled by the first matching case: big/small overlay, swap, removal, or plain
        /// assignment.
        /// </summary>
        private void OnChangeSiluetItems(List<Sprite> sprites, bool isFirstTime, int firstBigSmallPair)
        {
            if (isFirstTime)
            {
                m_contrainsTotal = sprites.Count;
                for (int i = 0; i < m_panelsSiluet.Count; i++)
                {
                    // Only the first m_contrainsTotal panels stay visible. For example, with 3
                    // sprites and 5 panels, panels 3 and 4 are hidden.
                    m_panelsSiluet[i].gameObject.SetActive(i < m_contrainsTotal);
                    if (m_currentLevelModel.Type == "associations" || m_currentLevelModel.Type == "associativeSeries")
                    {
                        m_siluetImages[i].color = Color.white;
                    }
                    else
                    {
                        m_siluetImages[i].color = Color.black;
                    }
                }
            }

            for (int i = 0; i < m_contrainsTotal; i++)
            {
                // When firstBigSmallPair points at a sprite whose name matches this slot's current
                // sprite, that sprite is shown in the slot's overlay image, with its aspect kept,
                // instead of changing the card.
                if (firstBigSmallPair >= 0 && m_siluetImages[i].sprite != null && m_siluetImages[i].sprite.name == sprites[firstBigSmallPair].name)
                {
                    m_siluetImagesBigSmall[i].gameObject.SetActive(true);
                    m_siluetImagesBigSmall[i].sprite = sprites[firstBigSmallPair];
                    m_siluetImagesBigSmall[i].preserveAspect = true;
                }
                else if (!isFirstTime && sprites.Count >= m_contrainsTotal && m_siluetImages[i].sprite.name != sprites[i].name)
                {
                    int changeSiluetIndex = i;
                    // Stored for OnChangeSiluetComplete, which reads the sprite by index when the
                    // first half of the flip ends.
                    m_siluetSprites = sprites;
                    m_siluetImages[i].color = Color.white;

                    m_siluetImagesBigSmall[i].gameObject.SetActive(false);
                    m_siluetImagesBigSmall[i].sprite = null;
                    StartCoroutine(RotateCard(changeSiluetIndex, Vector3.zero, new Vector3(90, 0, 0), 0.3f, () =>
                    {
                        OnChangeSiluetComplete(changeSiluetIndex);
                        StartCoroutine(RotateCard(changeSiluetIndex, new Vector3(90, 0, 0), Vector3.zero, 0.3f));
                    }));
                    ApplicationContainer.Instance.AudioController.PlaySound("ho/Silhouette Swap");
                }
                else if (!isFirstTime && sprites.Count < m_contrainsTotal && m_panelsSiluet[i].gameObject.activeSelf && !sprites.Contains(m_siluetImages[i].sprite))
                {
                    int closeSiluetIndex = i;
                    m_siluetImages[i].color = Color.white;
                    
                    m_siluetImagesBigSmall[i].gameObject.SetActive(false);
                    m_siluetImagesBigSmall[i].sprite = null;
                    StartCoroutine(RotateCard(closeSiluetIndex, Vector3.zero, new Vector3(90, 0, 0), 0.3f, () =>
                    {
                        OnCloseSiluetComplete(closeSiluetIndex);
                    }));
                    ApplicationContainer.Instance.AudioController.PlaySound("ho/Silhouette Swap");
                }
                else if (sprites.Count >= m_contrainsTotal)
                {
                    m_panelsSiluet[i].gameObject.SetActive(true);
                    m_siluetImages[i].sprite = sprites[i];
                    m_siluetImages[i].preserveAspect = true;
                }
            }
        }

        /// <summary>
        /// Does for word constraints what OnChangeSiluetItems does for cards. Every text is made
        /// fully opaque on the first call. On later calls a changed word is crossed out and
        /// replaced, and a word missing from a shorter list is faded away.
        /// </summary>
        private void OnChangeWords(List<string> words, bool isFirstTime, int firstBigSmallPair)
        {
            if (isFirstTime)
            {
                m_contrainsTotal = words.Count;
                for (int i = 0; i < m_wordsMesh.Count; i++)
                {
                    m_wordsMesh[i].gameObject.SetActive(i < m_contrainsTotal);
                    m_wordsMesh[i].color = new Color(m_wordsMesh[i].color.r, m_wordsMesh[i].color.g, m_wordsMesh[i].color.b, 1);
                }
            }

            for (int i = 0; i < m_contrainsTotal; i++)
            {
                // Swap case: the crossline fills over half of WORDS_ANIMATION_DURATION.
                // FadeOutText then fades the line and the old text, and OnChangeWordComplete
                // writes the new word and fades it in.
                if (!isFirstTime && words.Count >= m_contrainsTotal && m_wordsMesh[i].text != words[i])
                {
                    int changeWordIndex = i;
                    // Stored so that OnChangeWordComplete can read the replacement word by index
                    // after the tweens finish.
                    m_wordsStrings = words;
                    DOTweenModuleUI.DOFillAmount(m_wordsCrosslines[i], 1f, ApplicationContainer.Instance.GlobalConst.WORDS_ANIMATION_DURATION/2).OnComplete(() =>
                    {
                        FadeOutText(changeWordIndex);
                    });
                    ApplicationContainer.Instance.AudioController.PlaySound("levelcomplete/Garland Appear");
                }
                else if (!isFirstTime && words.Count < m_contrainsTotal && m_wordsMesh[i].gameObject.activeSelf && !words.Contains(m_wordsMesh[i].text))
                {
                    int closeWordIndex = i;
                    DOTweenModuleUI.DOFade(m_wordsMesh[i], 0, ApplicationContainer.Instance.GlobalConst.WORDS_ANIMATION_DURATION / 2).OnComplete(() =>
                    {
                        OnCloseWordComplete(closeWordIndex);
                    });
                    ApplicationContainer.Instance.AudioController.PlaySound("levelcomplete/Garland Appear");
                }
                else if (words.Count >= m_contrainsTotal)
                {
                    m_wordsMesh[i].gameObject.SetActive(true);
                    m_wordsMesh[i].text = words[i];
                }
            }
        }

        /// <summary>
        /// Second stage of a word swap. The crossline and the old text fade out together, and only
        /// the text tween's completion starts the next stage.
        /// </summary>
        private void FadeOutText(int index)
        {
            DOTweenModuleUI.DOFade(m_wordsCrosslines[index], 0f, ApplicationContainer.Instance.GlobalConst.WORDS_ANIMATION_DURATION / 2);
            DOTweenModuleUI.DOFade(m_wordsMesh[index], 0, ApplicationContainer.Instance.GlobalConst.WORDS_ANIMATION_DURATION / 2).OnComplete(() =>
            {
                OnChangeWordComplete(index);
            });
        }

        /// <summary>
        /// Runs while the card is edge-on, halfway through the swap flip. The index check skips
        /// assignment when the stored list is shorter than the slot index, leaving the previous
        /// sprite in place.
        /// </summary>
        private void OnChangeSiluetComplete(int index)
        {
            m_siluetImages[index].transform.parent.gameObject.SetActive(true);
            if (index < m_siluetSprites.Count)
            {
                if (m_currentLevelModel.Type == "associations" || m_currentLevelModel.Type == "associativeSeries")
                {
                    m_siluetImages[index].color = Color.white;
                }
                else
                {
                    m_siluetImages[index].color = Color.black;
                }
                m_siluetImages[index].sprite = m_siluetSprites[index];
                m_siluetImages[index].preserveAspect = true;
            }
        }

        /// <summary>
        /// Clears the sprite and restores the level-type tint, then shrinks the card's width over
        /// 0.3 s before hiding its panel.
        /// </summary>
        private void OnCloseSiluetComplete(int index)
        {
            if (m_currentLevelModel.Type == "associations" || m_currentLevelModel.Type == "associativeSeries")
            {
                m_siluetImages[index].color = Color.white;
            }
            else
            {
                m_siluetImages[index].color = Color.black;
            }
            m_siluetImages[index].sprite = null;
            StartCoroutine(CloseCard(index, 0.3f, () =>
            {
                OnCloseCard(index);
            }));
        }

        /// <summary>
        /// The new text starts fully transparent and fades back in. The crossline is reset to empty
        /// and opaque, ready for the next swap of this slot.
        /// </summary>
        private void OnChangeWordComplete(int index)
        {
            m_wordsMesh[index].transform.parent.gameObject.SetActive(true);
            if (index < m_wordsStrings.Count)
            {
                m_wordsMesh[index].text = m_wordsStrings[index];
            }
            m_wordsMesh[index].color = new Color(m_wordsMesh[index].color.r, m_wordsMesh[index].color.g, m_wordsMesh[index].color.b, 0);
            m_wordsCrosslines[index].fillAmount = 0;
            m_wordsCrosslines[index].color = new Color(m_wordsCrosslines[index].color.r, m_wordsCrosslines[index].color.g, m_wordsCrosslines[index].color.b, 1);
            DOTweenModuleUI.DOFade(m_wordsMesh[index], 1, ApplicationContainer.Instance.GlobalConst.WORDS_ANIMATION_DURATION / 2);
        }

        /// <summary>
        /// Unlike silhouette cards, the constraint-closed event is raised for each removed word,
        /// not only for the last one.
        /// </summary>
        private void OnCloseWordComplete(int index)
        {
            m_wordsMesh[index].gameObject.SetActive(false);
            ApplicationContainer.Instance.EventHolder.OnConstraintClose();
        }

        /// <summary>
        /// Hides this card and raises the constraint-closed event only when no silhouette panel is
        /// still active, so the event fires once, after the last card closes.
        /// </summary>
        private void OnCloseCard(int index)
        {
            m_panelsSiluet[index].gameObject.SetActive(false);
            bool isLastCard = true;
            for (int i = 0; i < m_panelsSiluet.Count; i++)
            {
                if (m_panelsSiluet[i].gameObject.activeSelf)
                {
                    isLastCard = false;
                    break;
                }
            }
            if (isLastCard)
            {
                ApplicationContainer.Instance.EventHolder.OnConstraintClose();
            }
        }

        /// <summary>
        /// Interpolates the card's Euler angles from start to end over rotateTime, using frame
        /// time. For example, with a 0.3 s turn from 0 to 90 degrees, a frame at 0.15 s gives 45
        /// degrees.
        /// </summary>
        IEnumerator RotateCard(int index, Vector3 startRotation, Vector3 endRotation, float rotateTime, Action onRotateCard = null)
        {
            float startTime = Time.time;
            while (Time.time < startTime + rotateTime)
            {
                m_siluetRects[index].transform.eulerAngles = Vector3.Lerp(startRotation, endRotation, (Time.time - startTime) / rotateTime);
                yield return null;
            }

            // The loop can stop on a frame short of the end, so the final angle is set exactly
            // before the callback runs.
            m_siluetRects[index].transform.eulerAngles = endRotation;

            if (onRotateCard != null)
            {
                onRotateCard.Invoke();
            }
        }

        /// <summary>
        /// Shrinks the card's width from m_rectWidth to 0 over closeTime while its height stays at
        /// m_rectHeight, then snaps to the end size and runs the callback.
        /// </summary>
        IEnumerator CloseCard(int index, float closeTime, Action onCloseCard = null)
        {
            float startTime = Time.time;
            Vector2 startSize = new Vector2(m_rectWidth, m_rectHeight);
            Vector2 endSize = new Vector2(0, m_rectHeight);
            while (Time.time < startTime + closeTime)
            {
                m_siluetRects[index].sizeDelta = Vector2.Lerp(startSize, endSize, (Time.time - startTime) / closeTime);
                yield return null;
            }

            m_siluetRects[index].sizeDelta = endSize;

            if (onCloseCard != null)
            {
                onCloseCard.Invoke();
            }
        }

        /// <summary>
        /// Only counters 1 and 2 exist; any other counter value leaves both texts unchanged.
        /// </summary>
        private void ChangeTaskCounterOnMatchThree(int currentCounter, int coef)
        {
            if (currentCounter == 1)
            {
                m_m3_TaskOneText.text = coef.ToString();
            }
            else if (currentCounter == 2)
            {
                m_m3_TaskTwoText.text = coef.ToString();
            }
        }

        public void OnScrollLocationOverview(int index)
        {
            ApplicationContainer.Instance.EventHolder.OnSetIsMouseOver(true);
            // Both trailing arguments are passed as null, so this overview scroll is started only
            // by its index.
            ApplicationContainer.Instance.EventHolder.OnScrollLocationOverview(index, null, null);
        }

        public void OnScrollStopLocationOverview()
        {
            ApplicationContainer.Instance.EventHolder.OnSetIsMouseOver(false);
            ApplicationContainer.Instance.SetDefaultCursor();
        }

        /// <summary>
        /// -1 selects the left scroll control and 1 the right one; any other value is ignored.
        /// </summary>
        private void SetActiveButton(int button, bool active)
        {
            if (button == -1)
            {
                m_leftScroll.gameObject.SetActive(active);
            }
            else if (button == 1)
            {
                m_rightScroll.gameObject.SetActive(active);
            }
        }

        private void SetHintActive(bool isHintActive)
        {
            m_isHintActive = isHintActive;
        }

        private void SetCurrentChapterNumber(int chapter)
        {
            // The stored chapter is zero-based, so chapter 0 is shown as "1".
            m_currentChapterText.text = (chapter + 1).ToString();
        }

        private void DeactivateBotPanel()
        {
            m_playerBotScorePanel.SetActive(false);
        }

        public void SkipPuzzleButtonAction()
        {
            ApplicationContainer.Instance.EventHolder.OnSkipPuzzleButtonAction();
        }

        /// <summary>
        /// Enables or disables every star-building control together, including the cabin button,
        /// which ClosePanelTutorial does not touch.
        /// </summary>
        private void SetActiveStarBuildingControls(bool value)
        {
            m_starMainMenuButton.interactable = value;
            m_starBuyButton.interactable = value;
            m_playButton.interactable = value;
            m_playButtonNonInteractable.interactable = value;
            m_deckButton.interactable = value;
            m_cabinButton.interactable = value;
        }

        /// <summary>
        /// Removes every flying object still on screen, for example when the level is torn down
        /// before tweens finish.
        /// </summary>
        private void OnDestroyM3Level()
        {
            foreach (GameObject item in m_m3FlyingObjectsList)
            {
                Destroy(item);
            }
        }

        private void SetActiveToStarBuildingMenu(bool active)
        {
        }

        /// <summary>
        /// Shows one box widget for each entry in the level's Boxes, in order. Each entry's key
        /// picks the open-box sprite and its value becomes the counter text. The check mark and any
        /// override sprite are reset. Widgets beyond the number of boxes are hidden.
        /// </summary>
        private void ShowBoxes()
        {
            int i = 0;
            foreach (var item in m_currentLevelModel.Boxes)
            {
                m_boxImages[i].gameObject.SetActive(true);
                m_boxImages[i].overrideSprite = null;
                m_boxCheckMarks[i].gameObject.SetActive(false);
                m_boxImages[i].sprite = m_openBoxSprites[(int)item.Key];
                m_boxCounters[i].text = item.Value.ToString();

                i++;
            }
            for (int j = i; j < m_boxImages.Count; j++)
            {
                m_boxImages[j].gameObject.SetActive(false);
            }
        }

        public void OnBoxClick(int boxIndex)
        {
            ApplicationContainer.Instance.EventHolder.OnBoxClick(boxIndex);
        }

        public void OnBoxEnter(int boxIndex)
        {
            ApplicationContainer.Instance.EventHolder.OnBoxEnter(boxIndex);
        }

        /// <summary>
        /// Hidden boxes return (-1, -1, -1) instead of a position, so callers can tell that the
        /// slot is not in use.
        /// </summary>
        private Vector3 GetBoxPosition(int boxIndex)
        {
            if (!m_boxImages[boxIndex].gameObject.activeSelf)
            {
                return new Vector3(-1, -1, -1);
            }
            return m_boxImages[boxIndex].transform.position;
        }



        /// <summary>
        /// The remaining count is read back from the counter text. For example, "3" becomes "2".
        /// When it reaches 0, the closed-box sprite for that box's key is shown, the text is
        /// cleared and the check mark appears.
        /// </summary>
        private void OnDecreaseBoxCount(int boxIndex)
        {
            int boxCount = int.Parse(m_boxCounters[boxIndex].text) - 1;
            if (boxCount == 0)
            {
                m_boxImages[boxIndex].sprite = m_closeBoxSprites[(int)m_currentLevelModel.Boxes[boxIndex].Key];
                m_boxCounters[boxIndex].text = string.Empty;
                m_boxCheckMarks[boxIndex].gameObject.SetActive(true);
            }
            else
            {
                m_boxCounters[boxIndex].text = boxCount.ToString();
            }
        }

        private void SetPlayerAvatar(int index)
        {
            // index selects an entry from the UI controller's small avatar list.
            m_playerPortrait.sprite = ApplicationContainer.Instance.UIController.PlayerAvatarsSmall[index];
        }
    }
}
