/*
 * Keeps the set of unlocked pony items under one PlayerPrefs key. The constructor loads it once,
 * and unlock rewrites the whole '|'-joined list each time it adds a new item. Membership uses
 * PonyItemData equality on name and color, so the same name in another color counts as a separate
 * item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code.Pony
{
	public class PonyUnlockables 
	{
		readonly string prefsName;
		private readonly HashSet<PonyItemData> unlockedItems = new HashSet<PonyItemData>(); 

        public PonyUnlockables(string prefsName)
        {
            this.prefsName = prefsName;
            loadPrefs();
        }

        public bool isUnlocked(PonyItemData item)
        {
            return unlockedItems.Contains(item);
        }

        public void unlock(PonyItemData item)
        {
            if (!unlockedItems.Contains(item))
            {
                unlockedItems.Add(item);
                savePrefs();
            }
        }

        private void loadPrefs()
        {
            var val = PlayerPrefs.GetString(prefsName, "");
            try
            {
                // Empty entries are dropped, so an empty or missing key loads no items; the parse
                // runs lazily inside the loop, so items before a bad entry stay unlocked.
                var items = val.Split(new[] {'|'}, StringSplitOptions.RemoveEmptyEntries)
                    .Select(item => new PonyItemData(item));
                
                foreach (var item in items)
                {
                    unlockedItems.Add(item);
                }
            }
            catch (Exception exception) 
            {
                Log.error("Failed parsing PonyUnlockables. data: " + val);
                if (Log.isDebug) Log.error(exception);
            }
        }

        private void savePrefs()
        {
            var saveStr = string.Join("|", unlockedItems.Select(it => it.serialize()).ToArray());
            PlayerPrefs.SetString(prefsName, saveStr);
            PlayerPrefs.Save();
        }
    }
}
