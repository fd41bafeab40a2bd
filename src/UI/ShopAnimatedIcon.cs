/*
 * Cycles a shop icon through the character sprites of every unlocked skin in one category, sliding
 * it out to the right and back in from the left. Start builds the unlocked list, shows the first
 * sprite and schedules MoveOut after 1 second. MoveOut tweens out for 0.5 s and then calls MoveIn.
 * MoveIn swaps the sprite, jumps to the left, tweens in and schedules MoveOut again after 2
 * seconds, so the loop runs for as long as the object lives. The unlocked list is rebuilt whenever
 * the economy activates an item.
 */
using HFramework.API;
using RopeSwinger.Scripts.Misc;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace RopeSwinger.UI
{
    public class ShopAnimatedIcon : MonoBehaviour
    {
        [SerializeField] private string itemCategory;

        [SerializeField] private SkinConfig skinConfig;

        [SerializeField] private RectTransform rect;

        [SerializeField] private Image icon;

        /// <summary>
        /// The index of the next entry in unlockedSkins to show; ChangeIcon advances it after each
        /// use.
        /// </summary>
        private int iconIndex;

        private List<int> unlockedSkins;

        /// <summary>
        /// The tween goes 200 units to the right; its negation is the off-screen start point on the
        /// left.
        /// </summary>
        private readonly Vector2 vecOut = new Vector2(200, 0);
        private readonly Vector2 vecIn = Vector2.zero;

        private void OnEnable()
        {
            HApi.Economy.OnCustomizationItemActivated += OnNewItemActivated;
        }

        private void OnDisable()
        {
            HApi.Economy.OnCustomizationItemActivated -= OnNewItemActivated;
        }

        private void Start()
        {
            UpdateUnlockedSkins();
            ChangeIcon();
            Invoke("MoveOut", 1);
        }

        private void OnNewItemActivated(CustomizationID id)
        {
            UpdateUnlockedSkins();
        }

        private void UpdateUnlockedSkins()
        {
            if (unlockedSkins == null){
                unlockedSkins = new List<int>();
            }

            // The list is reused and rebuilt from scratch, so skins that are no longer unlocked
            // drop out.
            unlockedSkins.Clear();

            for (int skinIndex = 0; skinIndex < skinConfig.Skins.Length; skinIndex++)
            {
                // Item IDs are the category plus the skin index as a string, so index 3 becomes
                // "3".
                CustomizationID currentSkinID = new CustomizationID(itemCategory, skinIndex.ToString());
                if (HApi.Economy.IsCustomizationItemUnlocked(currentSkinID))
                {
                    unlockedSkins.Add(skinIndex);
                }
            }
        }

        private void MoveOut()
        {
            rect.DOAnchorPos(vecOut, 0.5f).SetEase(Ease.InQuart).
                OnComplete(MoveIn);
        }

        private void MoveIn()
        {
            ChangeIcon();
            // Jumping to (-200, 0) without a tween makes the new icon enter from the opposite
            // side.
            rect.anchoredPosition = -vecOut;
            rect.DOAnchorPos(vecIn, 0.5f).SetEase(Ease.OutQuart);
            Invoke("MoveOut", 2);
        }

        private void ChangeIcon()
        {
            // The index wraps when it reaches the count: with 3 unlocked skins, the icons go 0, 1,
            // 2 and then back to 0.
            if (iconIndex == unlockedSkins.Count){
                iconIndex = 0;
            }

            // Entries in unlockedSkins are indices into skinConfig.Skins, not sprites.
            icon.sprite = skinConfig.Skins[unlockedSkins[iconIndex]].Character;
            iconIndex++;
        }
    }
}
