/*
 * Holds the pony's chosen items keyed by item name, stores them in PlayerPrefs as '|'-joined item
 * strings, and applies them to a Spine skeleton. apply rebuilds the skeleton and sorts its slots
 * into item slots and body slots by the name prefix before the first underscore. fixSlots then
 * shows or hides item attachments and colors them, and fixBodySlots tints the body slots from the
 * body entry. Hidden eye slots are remembered and cleared again after every skeleton update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Screens;
using Assets.Code.Spine;
using com.beltelor.LORVARELLib.Extensions;
using Spine;
using UnityEngine;

namespace Assets.Code.Pony
{
    public class PonySkin
    {
        /// <summary>
        /// Each value's name matches its key, since parseData and setItem both key entries by name.
        /// </summary>
        public Dictionary<string, PonyItemData> activeItems = new Dictionary<string, PonyItemData>();

        private readonly List<PonyCustomizeScreen.ColorTabData> colorList;

        private const string PREFS_NAME = "pony-skin";
        private const string DEFAULT_CONFIG = "akis_1:1|plaukai_1:1|uodega_1:1|galva_1:1|kunas:0";

        private readonly List<Slot> inactiveEyes = new List<Slot>();
        
        public PonySkin(List<PonyCustomizeScreen.ColorTabData> colorList)
        {
            this.colorList = colorList;
        }

        public void savePrefs()
        {
            var saveStr = string.Join("|", activeItems.Values.Select(it => it.serialize()).ToArray());
            PlayerPrefs.SetString(PREFS_NAME, saveStr);
            PlayerPrefs.Save();
        }

        public void readPrefs()
        {
            var str = PlayerPrefs.GetString(PREFS_NAME, DEFAULT_CONFIG);
            try
            {
                // Any parse failure, such as an empty stored string, a missing colon or a
                // duplicate name rejected by ToDictionary, falls back to the default set.
                activeItems = parseData(str);
            }
            catch (Exception expection)
            {
                activeItems = parseData(DEFAULT_CONFIG);
            }
        }
        
        private Dictionary<string, PonyItemData> parseData(string data)
        {
            return data.Split('|')
            .Select( item => new PonyItemData(item))
            .ToDictionary( item => item.name);
        }

        public void setItem(string name, int color)
        {
            // Removing first makes this replace an existing entry, since Dictionary.Add throws on
            // a duplicate key.
            removeItem(name);
            activeItems.Add(name, new PonyItemData(name, color));
        }

        public void removeItem(string name)
        {
            if (activeItems.ContainsKey(name))
            {
                activeItems.Remove(name);
            }
        }
        
        public bool containsItem(string name, int color)
        {
            if (activeItems.ContainsKey(name))
            {
                return activeItems[name].colorId == color;
            }
            return false;
        }

        public static string[] allItemCategories = {CATEGORY_ACCESSORY, CATEGORY_EYE, CATEGORY_HAIR, CATEGORY_TAIL, CATEGORY_HEAD, CATEGORY_WING, CATEGORY_STICKER };
        public static string[] mustContainExactlyOne = {CATEGORY_EYE, CATEGORY_HAIR, CATEGORY_TAIL, CATEGORY_HEAD };
        public static string[] canContainOneOrZero = { CATEGORY_STICKER };
        public static string[] lighterColor = { CATEGORY_WING };

        public const string CATEGORY_ACCESSORY = "accessory";
        public const string CATEGORY_EYE = "akis";
        public const string CATEGORY_HAIR = "plaukai";
        public const string CATEGORY_TAIL = "uodega";
        public const string CATEGORY_WING = "sparnas";
        public const string CATEGORY_STICKER = "lipdukas";
        public const string CATEGORY_HEAD = "galva";
        
        public const string NAME_BODY = "kunas";
        
        public static string getItemCategory(string name)
        {
            // Returns the first category the name starts with, in array order, or "none";
            // "plaukai_2" gives CATEGORY_HAIR.
            foreach (var category in allItemCategories)
            {
                if (name.StartsWith(category)) return category;
            }
            return "none";
        }

        public void removeWithPrefix(string prefix)
        {
            // Keys are copied to an array first because removing entries while enumerating the
            // dictionary would throw.
            var keys = activeItems.Keys.Where(k => k.StartsWith(prefix)).ToArray();
            foreach (var key in keys)
            {
                removeItem(key);
            }
        }
        
        public void apply(SkeletonAnimation ponyAnimation)
        {
            ponyAnimation.use2Colors = true;
            // A fresh skeleton from the same data drops the colors and attachments left by an
            // earlier apply before the slots are filtered again.
            resetSlots(ponyAnimation);
            inactiveEyes.Clear();

            var skeletonSlots = ponyAnimation.Skeleton.Slots;
            var bodySlots = new List<Slot>();
            var otherSlots = new List<Slot>();

            foreach (var skeletonSlot in skeletonSlots)
            {
                // The category is the name up to the first underscore, so "uodega_2" gives
                // "uodega"; a slot with no known category counts as body.
                var category = slotCategory(skeletonSlot);
                if (allItemCategories.Contains(category))
                {
                    otherSlots.Add(skeletonSlot);
                }
                else
                {
                    bodySlots.Add(skeletonSlot);
                }

                // Head slots land in both lists: fixSlots decides whether their attachment stays
                // but skips coloring them, and fixBodySlots gives them the body tint.
                if (isHead(skeletonSlot.Data.Name))
                {
                    bodySlots.Add(skeletonSlot);
                }
            }

            // Removing before adding leaves exactly one handler when apply runs repeatedly on the
            // same animation.
            ponyAnimation.UpdateComplete -= skeletonUpdate;
            ponyAnimation.UpdateComplete += skeletonUpdate;

            fixSlots(otherSlots);
            fixBodySlots(bodySlots);
        }

        private static string slotCategory(Slot slot)
        {
            return slot.data.Name.Split('_')[0];
        }

        private static void resetSlots(SkeletonAnimation ponyAnimation)
        {
            ponyAnimation.skeleton = new Skeleton(ponyAnimation.skeleton.data);
        }

        private void skeletonUpdate(SkeletonRenderer renderer)
        {
            // Runs after each skeleton update and empties the hidden eye slots, so unchosen eyes
            // stay invisible even if an update sets their attachment again.
            for (int index = 0; index < inactiveEyes.Count; index++)
            {
                inactiveEyes[index].Attachment = null;
            }
        }
        
        private static bool isEye(string name)
        {
            return name.StartsWith(CATEGORY_EYE);
        }

        private static bool isHead(string name)
        {
            return name.StartsWith(CATEGORY_HEAD);
        }
 
        private static bool isWing(string name)
        {
            return name.StartsWith(CATEGORY_WING);
        }

        private void fixSlots(List<Slot> slots)
        {
            for (int index = 0; index < slots.Count; index++)
            {
                var slot = slots[index];
                
                var isActive = false;

                // A slot stays shown only when an active item's name equals the full slot name;
                // its colors come from colorList at the item's color index.
                foreach (var activeItem in activeItems.Values)
                {
                    if (activeItem.name != slot.data.Name) continue;
                    isActive = true;
                    
                    if (!isHead(activeItem.name))
                    {
                        try
                        {
                            var color = itemColor(activeItem);
                            var darkColor = color.colorDark;
                            var lightColor = color.colorLight;

                            // Slots in the lighterColor categories, here the wings, have both
                            // colors passed through lightenColor.
                            if (lighterColor.Contains(slotCategory(slot)))
                            {
                                darkColor = lightenColor(darkColor);
                                lightColor = lightenColor(lightColor);
                            }

                            slot.Set2Colors(darkColor, lightColor);
                            SpineAttachmentMaterial.attachmentUpdateMaterial(slot.attachment, color.material);
                        }
                        catch (Exception expection)
                        {
                            // A failure such as a color index outside colorList leaves both slot
                            // colors white.
                            slot.Set2Colors(Color.white, Color.white);
                        }
                    }
                    break;
                }

                if (!isActive)
                {
                    slot.Attachment = null;
                    if (isEye(slot.data.Name)) inactiveEyes.Add(slot);
                }
            }
        }
        
        private PonyCustomizeScreen.ColorTabData itemColor(PonyItemData data)
        {
            return colorList[data.colorId];
        }

        private void fixBodySlots(List<Slot> slots)
        {
            // Without a body item, body slots use a white light color and a mid-grey dark color;
            // with one, both of its colors are lightened.
            var newColorLight = Color.white;
            var newColorDark = new Color(0.5f, 0.5f, 0.5f);

            activeItems.@get(NAME_BODY).each(data =>
            {
                newColorLight = lightenColor(itemColor(data).colorLight);
                newColorDark = lightenColor(itemColor(data).colorDark);
            });
            
            for (int index = 0; index < slots.Count; index++)
            {
                var slot = slots[index];
                slot.Set2Colors(newColorDark, newColorLight);
            }
        }

        public Color lightenColor(Color color)
        {
            return color.RGBToHSV().mult(1, 0.8f).HSVToRGB();
        }

        public void resetToDefault()
        {
            // Changes only the in-memory set; savePrefs must be called to store it.
            activeItems = parseData(DEFAULT_CONFIG);
        }
    }
}
