/*
 * Shows a dueler's ring and necklace icons from a list of equipped items. SetData looks up one
 * item per slot and hides that slot's image when none is found. Otherwise it builds a sprite from
 * the item's icon texture, downloading the icon first when it is missing. HideAll turns off both
 * texts and both images.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class DuelerInfo : MonoBehaviour
    {
        [SerializeField] public Text target;
        [SerializeField] public Text value;
        [SerializeField] public Image ring;
        [SerializeField] public Image necklace;

        private void SetImage(TelriVik.Data.Item item)
        {
            var texture = item.iconTexture;

            // The sprite covers the whole texture, pivots at its centre and uses 100 pixels per
            // unit.
            var itemImage = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);

            switch (item.eSlot)
            {
                case ESlot.Finger:
                    ring.sprite = itemImage;
                    ring.enabled = true;
                    break;
                case ESlot.Neck:
                    necklace.sprite = itemImage;
                    necklace.enabled = true;
                    break;
                default:
                    // Only the finger and neck slots have an image; any other slot throws.
                    throw new Exception("InvalidSlot");

            }
        }


        public void HideAll()
        {
            target.enabled = false;
            value.enabled = false;

            necklace.enabled = false;
            ring.enabled = false;
        }

        /// <summary>
        /// All the work runs before the single yield, so the coroutine finishes in its first step.
        /// </summary>
        public IEnumerator SetData(List<TelriVik.Data.Item> equippedItems)
        {
            var AllSlots = new List<ESlot>();
            AllSlots.Add(ESlot.Finger);
            AllSlots.Add(ESlot.Neck);

            foreach (var slot in AllSlots)
            {
                foreach (var item in equippedItems)
                {
                    item.FillEnums();
                }

                var result = equippedItems.Find((TelriVik.Data.Item someItem) =>
                {
                    // An item matches when its enum slot or its slot string equals the slot's
                    // name, such as "Neck"; the first match wins.
                    return (someItem.eSlot == slot || someItem.slot == slot.ToString());
                });

                if (result == null)
                {
                    switch (slot)
                    {
                        case ESlot.Finger:
                            ring.enabled = false;
                            break;
                        case ESlot.Neck:
                            necklace.enabled = false;
                            break;
                    }
                    continue;
                }

                try
                {
                    if(result.iconTexture == null)
                    {
                        // The image is set in the download callback, so the slot keeps its earlier
                        // image until the download finishes.
                        result.DownloadItemIcon(() =>
                        {
                            SetImage(result);
                        });
                        continue;
                    }
                    
                    SetImage(result);

                }
                catch (Exception e)
                {
                    // A failure in this slot, such as the throw from SetImage, is reported at Info
                    // level and the next slot is still processed.
                    Sentry.SentrySdk.CaptureMessage($"{e}Failed dueler info setup", Sentry.SentryLevel.Info);
                    continue;
                }
            }
            yield return null;
        }
    }
}
