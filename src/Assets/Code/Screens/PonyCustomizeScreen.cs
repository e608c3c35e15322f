/*
 * Runs the pony customization screen: init loads the saved skin and shows it, builds one tab per
 * TabData, and reuses six item buttons to show the active tab's list one page at a time. Each
 * tab's list pairs every item with each color entry of the same category. refreshSelection reads
 * the shared selectedIndex, the hasIncentivized flag and the active tab, then sets each button's
 * item, equipped mark and lock type. Tab changes, paging, ad availability and unlock-all changes
 * all rerun it. Clicking an unlocked entry toggles it through addOrRemoveItem, which saves and
 * reapplies the skin. A locked entry is unlocked directly in the editor or Windows player,
 * unlocked after a completed rewarded ad, or otherwise reported through onLockedItemClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.ObroVia;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Pony;
using Spine.Unity;

namespace Assets.Code.Screens {
  public class PonyCustomizeScreen : Screen {
    public SkeletonAnimation ponyAnimation;
    public AtlasAsset atlasAsset;
    
    public UIClickForwarder play, random;
    public UIClickForwarder prevButton, nextButton;
    
    #region Tabs
    
    public List<TabData> tabsData;
    
    public PonyTabButton tabButtonPrefab;
    public RectTransform tabBar;

    public PonyItemButton itemButtonPrefab;
    public RectTransform itemsPanel;
    
    [Serializable]
    public class TabData {
      public Sprite tabIcon;
      public List<ItemData> items;
    }
    
    #endregion

    #region Colors

    public List<ColorTabData> colorTabData;

    [Serializable]
    public class ColorTabData {
      public int category = 0;
      public Color colorLight = Color.white;
      public Color colorDark = Color.white;
      public Material material;
      /// <summary>
      /// Set by init to this entry's position in colorTabData; it is the colorId stored in the skin
      /// and compared when marking items as equipped.
      /// </summary>
      [NonSerialized] public int index;
    }

    public Image colorButtonPrefab;
    public RectTransform colorBar;

    #endregion

    public override bool useBackground => false;

    public UIClickForwarder buyAll;
    
    [Serializable]
    public class ItemData {
      [SpineSlot("", "", false)] public string name;
      [SpineSlot("", "", false)] public string[] additionalNames;
      [SpineAtlasRegion] public string atlasRegion;
      public int category;
      public float iconScale = 1;
    }

    public com.beltelor.LORVARELLib.Reactive.IObservable<Unit> onLockedItemClick;

    /// <summary>
    /// One list per tab, added by initTabs in tab order; the random button picks from each list.
    /// </summary>
    private List<List<ItemWithColor>> allTabItems = new List<List<ItemWithColor>>();

    public class ItemWithColor {
      public ItemData item;
      public ColorTabData colorData;

      public ItemWithColor(ItemData item, ColorTabData colorData) {
        this.item = item;
        this.colorData = colorData;
      }
    }

    /// <summary>
    /// Sets the number of item buttons, the paging step, and the page size that initTabs uses to
    /// choose the entries it unlocks by default.
    /// </summary>
    private const int ITEMS_PER_PANEL = 6;

    /// <summary>
    /// Static and replaced on every init call.
    /// </summary>
    [NonSerialized] public static PonySkin ponySkin;
    
    public void init(RxRef<bool> unlockedAll) {
      buyAll.gameObject.SetActive(false);
      TLPIAB.billingSupported.onSuccess(supported => {
        if (!supported) return;
        unlockedAll.subscribe(unlocked => {
          buyAll.gameObject.SetActive(!unlocked);
        });
      });
      
      // Indices must be set before PonySkin is built and before any entry is compared by colorId.
      for(int i = 0; i < colorTabData.Count; i++)
        colorTabData[i].index = i;
      
      var unlockables = new PonyUnlockables("pony-unlockables");
      
      ponySkin = new PonySkin(colorTabData);
      ponySkin.readPrefs();
      ponySkin.apply(ponyAnimation);

      var itemClick = new Subject<PonyItemButton>();
      var buttons = new List<PonyItemButton>();
      for (var i = 0; i < ITEMS_PER_PANEL; i++) {
        var button = Instantiate(itemButtonPrefab);
        button.transform.SetParent(itemsPanel, false);
        // Slots past the end of the list have a null item, so clicks on them are ignored.
        button.gameObject.uiClick().subscribe(_ => {
          if (button.item != null) {
            itemClick.push(button);
          }
        });
        buttons.Add(button);
      }
      
      var rxTab = initTabs(unlockables);

      var selectedIndex = 0;
      var hasIncentivized = false;

      // Clamps selectedIndex and fills the slots from it. Example with 14 entries: pages start at
      // 0, 6 and 12; on the page at 12, slots 2 to 5 are empty and next is hidden because 12 is
      // not below 14 - 6 = 8.
      Action refreshSelection = () => {
        var list = rxTab.value._3;
        
        if(list.Count == 0) return;
        
        if(selectedIndex < 0) selectedIndex = 0;
        if(selectedIndex >= list.Count) selectedIndex = list.Count - 1;
        
        for(var i = 0; i < ITEMS_PER_PANEL; i++) {
          var idx = selectedIndex + i;
          var button = buttons[i];
          if(idx >= list.Count) {
            button.item = null;
            button.setEquipped(false);
          }
          else {
            var item = list[idx];
            button.item = item;
            // An entry counts as equipped when any active skin entry has the same name and color
            // index.
            var equipped = ponySkin.activeItems.Values.Any(pid => pid.name == item.item.name && pid.colorId == item.colorData.index);
            button.setEquipped(equipped);
            var type = PonyItemButton.LockType.UNLOCKED;
            // A lock shows only when not everything is unlocked and the entry is neither equipped
            // nor unlocked. A rewarded ad being available turns it into GET_FREE.
            if(!unlockedAll.value && !equipped && !unlockables.isUnlocked(new PonyItemData(item))) {
              type = hasIncentivized ? PonyItemButton.LockType.GET_FREE : PonyItemButton.LockType.GET_PREMIUM;
            }
            button.setLockType(type);
          }
        }

        prevButton.gameObject.SetActive(selectedIndex > 0);
        nextButton.gameObject.SetActive(selectedIndex < list.Count - ITEMS_PER_PANEL);
      };
      
      ObroVia.instance.ads.onSuccess(ads => {
        ads.incentivizedAdAvailable.subscribe(hasInc => {
          // The editor and Windows player count as having an ad, because the click handler unlocks
          // directly on those platforms.
          hasIncentivized = hasInc || Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer;
          refreshSelection();
        });
      });
      // Switching tabs returns to the first page.
      rxTab.subscribe(t => {
        selectedIndex = 0;
        refreshSelection();
      });
      
      prevButton.onClick.subscribe(_ => {
        selectedIndex -= ITEMS_PER_PANEL;
        refreshSelection();
      });
      nextButton.onClick.subscribe(_ => {
        selectedIndex += ITEMS_PER_PANEL;
        refreshSelection();
      });
      unlockedAll.subscribe(_ => refreshSelection());
      
      refreshSelection();

      var onLockedItemClick = new Subject<Unit>(); this.onLockedItemClick = onLockedItemClick;
      itemClick.subscribe(button => {
        var item = button.item;
        // Unlocked entries, or any entry once everything is unlocked, are toggled on the skin.
        if (unlockables.isUnlocked(new PonyItemData(item)) || unlockedAll.value) {
          addOrRemoveItem(item);
          refreshSelection();
          button.sparkle();
        }
        else {
          if(Application.isEditor || Application.platform == RuntimePlatform.WindowsPlayer) {
            unlockables.unlock(new PonyItemData(item));
            refreshSelection();
          }
          else if (hasIncentivized) {
            // The entry is unlocked only when the ad reports completion; the panel is refreshed
            // either way.
            ObroVia.instance.ads.onSuccess(ads => {
              ads.showIncentivized().each(future =>
                future.onSuccess(complete => {
                  if (complete) unlockables.unlock(new PonyItemData(item));
                  refreshSelection();
                })
              );
            });
          }
          else {
            onLockedItemClick.push(F.unit);
          }
        }
      });

      random.onClick.subscribe(_ => {
        // Starts from the default skin, then adds one randomly chosen unlocked entry from each
        // tab.
        ponySkin.resetToDefault();
        foreach (var items in allTabItems) {
          var its = items.Where(item => unlockables.isUnlocked(new PonyItemData(item))).ToArray();
          its.random().each(addOrRemoveItem);
        }

        refreshSelection();
      });
    }

    private void addOrRemoveItem(ItemWithColor item) {
      var itemName = item.item.name;
      int colorId = item.colorData.index;
      
      var category = PonySkin.getItemCategory(itemName);
      // Categories that must hold exactly one item are cleared and then set again, so clicking an
      // active one re-applies it instead of removing it. Optional single-item categories are
      // cleared first, so choosing an entry replaces the current one and clicking the active one
      // removes it.
      var mustRemove = PonySkin.mustContainExactlyOne.Contains(category);
      var mayRemove = mustRemove || PonySkin.canContainOneOrZero.Contains(category);
      var wasActive = ponySkin.containsItem(itemName, colorId);
      
      if (mayRemove) {
        ponySkin.removeWithPrefix(category);
      }
      
      // An entry is removed only when it was active and its category is not a must-contain-one
      // category; otherwise the entry and its additional slots are set with this color.
      if (wasActive && !mustRemove) {
        ponySkin.removeItem(itemName);

        foreach (var name in item.item.additionalNames) {
          ponySkin.removeItem(name);
        }
      }
      else {
        ponySkin.setItem(itemName, colorId);
        foreach (var name in item.item.additionalNames) {
          ponySkin.setItem(name, colorId);
        }
      }

      // Items whose name starts with "galva" also set "kunas" to the same color.
      if (itemName.StartsWith("galva")) {
        ponySkin.setItem("kunas", colorId);
      }

      // Every change is saved and redrawn on the animation right away.
      ponySkin.savePrefs();
      ponySkin.apply(ponyAnimation);
    }
    
    private IRxRef<Tpl<PonyTabButton, TabData, List<ItemWithColor>>> initTabs(PonyUnlockables unlockables) {
      IRxRef<Tpl<PonyTabButton, TabData, List<ItemWithColor>>> activeTab = null;

      foreach (var tabData in tabsData) {
        var items = new List<ItemWithColor>();

        // panel and panelPosition track 1-based positions in six-slot pages. The first three
        // positions of pages one and two are unlocked by default, which are list indices 0-2 and
        // 6-8.
        var panel = 1;
        var panelPosition = 0;

        foreach (var item in tabData.items) {
          foreach (var colorData in colorTabData) {
            if (item.category != colorData.category) continue;

            panelPosition++;
            if (panelPosition > ITEMS_PER_PANEL) {
              panelPosition = 1;
              panel++;
            }
            
            var iwc = new ItemWithColor(item, colorData); 
            items.Add(iwc);

            if (panel <= 2 && panelPosition <= 3) {
              unlockables.unlock(new PonyItemData(iwc));
            }
          }
        }

        var button = Instantiate(tabButtonPrefab);
        button.transform.SetParent(tabBar, false);
        button.setIcon(tabData.tabIcon);
        
        // The first tab becomes the initial active value; later clicks replace it.
        if(activeTab == null) activeTab = RxRef.a(F.t(button, tabData, items));
        button.gameObject.uiClick().subscribe(_ => {
          activeTab.value = F.t(button, tabData, items);
        });
        allTabItems.Add(items);
      }

      // changes pairs the previous and next value, so only the tab button being left is
      // deactivated.
      activeTab.changes().subscribe(t => t.ua((prev, next) => {
        prev._1.setActive(false);
      }));
      // Marks the current tab's button as active.
      activeTab.subscribe(next => {
        next._1.setActive(true);
      });
      
      return activeTab;
    }

    public void Update() {
    }
  }
}
