/*
 * Runs the coin store: it shows customization, weapon and power-up categories as item grids,
 * previews the chosen item on a character model, and buys items with yellow or red coins. Start
 * builds the working copy of the player info, the character and the Previewer, grants any free
 * items, applies a store item preselected from notifications, then calls UpdateCategoryVisuals.
 * ShowCategory rebuilds the current grid, picks a selection, previews it and starts a coroutine
 * that scrolls the list a frame later. Selecting and buying change _playerInfo and _selectedItem,
 * then refresh the legend, buy buttons and item count from them.
 */
using UnityEngine;

/// <summary>
/// Works on a copy of the player info. Purchases and equips reach the cache only through the
/// deferred upload when the scene is left.
/// </summary>
public class StoreSceneLogic : MonoBehaviour
{
    #region Editor variables

    public Transform MainStorePage;
    public Transform IapStorePage;

    public UIChoices CategorySelector;
    public UIChoices OptionSelector;
    public Transform LongItemSelector;
    public Transform ShortItemSelector;

    public Transform ItemDescription;

    public UILabel ItemCountLabel;

    public UIButton RedBuy;
    public UIButton YellowBuy;
    public UILabel RedCoinsLegend;
    public UILabel YellowCoinsLegend;

    public VisualStoreItem VisualItemPrefab;

    public Transform CharacterViewPoint;
    public Transform D2ContentViewPoint;
    public Transform D3ContentViewPoint;

    #endregion

    #region Scene logic

    // cache
    private UIGrid _longItemGrid;
    /// <summary>
    /// Grids are found lazily by GetGrid and kept in these two fields; category 0 uses the long
    /// grid, every other id the short one.
    /// </summary>
    private UIGrid _shortItemGrid;

    private PlayerInfo _playerInfo;
    private int _currentCategory;
    private VisualStoreItem _selectedItem;

    /// <summary>
    /// Holds the parsed style of the option selector while category 0 is shown and AnyStyle
    /// otherwise; FixInventory runs before any category is shown, so it sees AnyStyle.
    /// </summary>
    private CustomizationStyle _currentOption = CustomizationStyle.AnyStyle;
    private Previewer _previewer;

    private GameObject _instancedBody = null;
    /// <summary>
    /// Handle of the pending list-scroll coroutine, kept so a newer ShowCategory can stop it before
    /// starting its own.
    /// </summary>
    private Coroutine _listReposition;

    void Start()
    {
        _playerInfo = InfoHolder.GetPlayerInfoAsCopy();
        if(_playerInfo == null)
        {
            // Without cached info the scene uses a male default character at level 50 with 100000
            // coins of each kind, and experience one above that level's requirement.
            _playerInfo = new PlayerInfo(Gender.Male);
            _playerInfo.SetToDefaultCharacter(null);
            _playerInfo.level = 50;
            _playerInfo.experience = LevelingUpManager.GetLevelRequiredExp(_playerInfo.level) + 1;
            _playerInfo.inventory.yellowCoins = 100000;
            _playerInfo.inventory.redCoins = 100000;
        }

        _instancedBody = _playerInfo.CreateVisualCharacter(CharacterGenerator.BodyType.Base);

        // The local scale is restored after parenting and the reset, so the model keeps its
        // generated size.
        var originalScale = _instancedBody.transform.localScale;

        _instancedBody.transform.parent = CharacterViewPoint;
        Utils.ResetTransform(_instancedBody.transform, true);
        _instancedBody.transform.localScale = originalScale;

        // Every child object takes the viewpoint's layer, not just the root.
        NGUtils.SetLayerRecursively(_instancedBody, CharacterViewPoint.gameObject.layer);

        PlayerInfoFixer.Fixer.Fix(_playerInfo, _instancedBody);

        FixInventory();

        _previewer = new Previewer(_playerInfo, _instancedBody, D2ContentViewPoint, D3ContentViewPoint);

        // A notification preselection sets the category, and the style for customization items,
        // before the first build; it is cleared only after UpdateCategoryVisuals because
        // ShowCategory also reads it to find the entry to select.
        if(NotificationsPanelManager.SelectedStoreItem != null)
        {
            CategorySelector.CurrentChoice = GetCategoryFromItemType(NotificationsPanelManager.SelectedStoreItem.storeItemType);
            if(NotificationsPanelManager.SelectedStoreItem.storeItemType == StoreItemType.Customization)
            {
                OptionSelector.CurrentChoice = GetOptionFromStyle(NotificationsPanelManager.SelectedStoreItem.customizationStyle);
            }
        }

        UpdateCategoryVisuals();

        NotificationsPanelManager.SelectedStoreItem = null;
    }

    /// <summary>
    /// Weapon maps to 1, PowerUp to 2 and every other type to 0, matching the ids that GetItems and
    /// ShowCategory use.
    /// </summary>
    int GetCategoryFromItemType(StoreItemType itemType)
    {
        switch(itemType)
        {
            case StoreItemType.Weapon: return 1;
            case StoreItemType.PowerUp: return 2;
            default: return 0;
        }
    }

    int GetOptionFromStyle(CustomizationStyle itemStyle)
    {
        var styleName = itemStyle.ToString();

        for(int i=0; i < OptionSelector.Choices.Length; i++)
        {
            // A choice text matches when, with its spaces removed, it equals the style name
            // ignoring case; with no match the method falls back to choice 0.
            if(string.Compare(OptionSelector.Choices[i].Replace(" ", string.Empty), styleName, System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                return i;
            }
        }

        return 0;
    }

    void FixInventory()
    {
        foreach (var choice in OptionSelector.Choices)
        {
            // Each option text is parsed the same way as in ShowCategory; Enum.Parse throws if a
            // text does not name a CustomizationStyle.
            FixFreeInventoryItems(GetItems(0, (CustomizationStyle)System.Enum.Parse(typeof(CustomizationStyle), choice.Replace(" ", string.Empty), true)));
        }

        // Starts at 1 because category 0 was already covered per style above.
        for (int i = 1, imax = CategorySelector.Choices.Length; i < imax; i++)
        {
            FixFreeInventoryItems(GetItems(i, _currentOption));
        }
    }

    void FixFreeInventoryItems(System.Collections.Generic.List<StoreItem> items)
    {
        foreach (var item in items)
        {
            // An item counts as free when both its prices are zero, as for the buy buttons.
            if (item.yellowGoldPrice == 0 && item.redGoldPrice == 0)
            {
                if (!_playerInfo.inventory.HasItem(item))
                {
                    Debug.Log("Fixed free store item: " + item.displayNameGUI + " / " + item.storeItemType);
                    // Buying through the yellow-coin path adds the missing free item to the
                    // inventory.
                    _playerInfo.inventory.BuyItemYellowCoins(item);
                }
            }
        }
    }

    void UpdateCategoryVisuals()
    {
        // Selection and preview are cleared first because ShowCategory only sets a selection when
        // it finds one, and may call itself again.
        _selectedItem = null;
        _previewer.Cleanup();

        ShowCategory(CategorySelector.CurrentChoice);

        // These run after ShowCategory so they read the selection it settled on.
        UpdateLegend();
        UpdateBuyButtons();
        UpdateItemAmount();
    }

    void ResetOnCharacterRotation()
    {
        CharacterViewPoint.localRotation = Quaternion.Euler(0, 180, 0);
    }

    void ShowCategory(int categoryID)
    {
        _currentCategory = categoryID;

        ResetOnCharacterRotation();

        // Category 0 shows the option selector and long grid; any other category shows the short
        // grid with description and count.
        OptionSelector.gameObject.SetActive(categoryID == 0);
        LongItemSelector.gameObject.SetActive(categoryID == 0);
        ShortItemSelector.gameObject.SetActive(categoryID != 0);
        ItemDescription.gameObject.SetActive(categoryID != 0);
        ItemCountLabel.gameObject.SetActive(categoryID != 0);

        var grid = GetGrid(categoryID);
        var gridTr = grid.transform;
        foreach (Transform currTr in gridTr)
            Destroy(currTr.gameObject);

        _currentOption = categoryID == 0 ? (CustomizationStyle)System.Enum.Parse(typeof(CustomizationStyle), OptionSelector.CurrentText.Replace(" ", string.Empty), true) : CustomizationStyle.AnyStyle;


        var items = GetItems(categoryID, _currentOption);
        // A category with fewer than two items holds at most the default item, so the selector
        // steps on in the direction the user last moved it, and this grid is left empty.
        if(items == null || items.Count < 2)
        {
            Debug.Log("Skip empty or only with default item category");

            var controller = (categoryID == 0) ? OptionSelector : CategorySelector;

            if(controller.LastDirection > 0)
            {
                controller.ChooseNext();
            }
            else
            {
                controller.ChoosePrevious();
            }

            // optimization: early exit
            return;
        }


        StoreItem noneItem = null;
        VisualStoreItem notifiedItem = null;
        
        foreach (var item in items)
        {
            if(noneItem == null && Store.IsNoneItem(item))
            {
                noneItem = item;
            }

            var visItem = Instantiate(VisualItemPrefab) as VisualStoreItem;
            visItem.Init(_playerInfo, item);
            var visItemTr = visItem.transform;
            visItemTr.parent = gridTr;
            visItemTr.localPosition = Vector3.zero;
            visItemTr.localScale = VisualItemPrefab.transform.localScale;

            // The zero-padded Order keeps names in numeric order when compared as text: Order 7
            // gives "00007", which comes before "00012".
            visItem.gameObject.name = item.Order.ToString("D5");

            // An equipped item becomes the selection; if several are equipped, the last one in the
            // list wins.
            if (_playerInfo.inventory.HasItem(item) &&
                _playerInfo.inventory.GetItem(item).IsEquipped)
            {
                _selectedItem = visItem;
            }

            visItem.GetComponent<UIButtonMessage>().target = gameObject;

            if (notifiedItem == null && NotificationsPanelManager.SelectedStoreItem != null &&
                NotificationsPanelManager.SelectedStoreItem.Id == item.Id)
            {
                notifiedItem = visItem;
            }
        }

        if(_selectedItem == null)
        {
            // if not found selected item, select other, in priority order:
            // - last equipped item in same category
            // - NONE item (and request category to be rebuilded)
            var equippedItem = _playerInfo.inventory.GetLastEquippedItem(_currentOption);
            if(equippedItem != null)
            {
                foreach (Transform currTr in gridTr)
                {
                    var currentVisualItem = currTr.GetComponent<VisualStoreItem>();
                    if (currentVisualItem.StoreItem.Id == equippedItem.StoreItem.Id)
                    {
                        _selectedItem = currentVisualItem;
                        break;
                    }
                }
            }
            if(_selectedItem == null && noneItem != null)
            {
                // store item not equipped or is not visible in this category, so try to select NONE item
                Debug.Log("No selection in current category, trying to select NONE");
                // The rebuild runs ShowCategory again with NONE equipped; the return skips the
                // rest of this pass, including its preview and scroll.
                _playerInfo.inventory.Equip(_playerInfo.inventory.GetItem(noneItem), _instancedBody);
                ShowCategory(_currentCategory);
                return;
            }
            // else Something is very bad in this data, NONE item is missing!                
        }

        UpdateHighlight();
        if(_selectedItem != null)
        {
            UpdateDescription(_selectedItem.StoreItem.description);
        }
        _previewer.Preview(_selectedItem);

        if (_listReposition != null)
            StopCoroutine(_listReposition);
        _listReposition = StartCoroutine(OnListReposition(grid, _selectedItem)); // must be one frame latter, so grid must update first

        // A notified entry is selected after the scroll starts, so its equip and preview replace
        // the default selection.
        if(notifiedItem != null)
        {
            SelectItem(notifiedItem);
        }
    }

    System.Collections.IEnumerator OnListReposition(UIGrid grid, VisualStoreItem selectedItem)
    {
        // wait one frame, to grid update
        yield return null;

        grid.Reposition();

        // wait one frame, to dragPanel update
        yield return null;

        // The scroll works on the nearest draggable panel above the grid.
        var dragPanel = NGUITools.FindInParents<UIDraggablePanel>(grid.gameObject);
        // fix start position of list
        dragPanel.ResetPosition();
        // reset panel: second reset force panel position to left corner, otherwise items are in center. It should be in mantissa inaccuracy
        dragPanel.panel.cachedTransform.localPosition = Vector3.zero;
        
        // if selection exists
        if(selectedItem != null)
        {
            var panelTrans = dragPanel.panel.cachedTransform;

            // get local offset to selected item inside panel
            var selectedItemLocalPos = panelTrans.InverseTransformPoint(selectedItem.transform.position);
            // calc an offset between center of panel and selected item position and move panel
            var offset = new Vector3(0, panelTrans.localPosition.y - selectedItemLocalPos.y, 0);

            // do real moving 
            dragPanel.MoveRelative(offset);

            // and fix if it's too high
            dragPanel.RestrictWithinBounds(true);
        }

    }

    void UpdateLegend()
    {
        YellowCoinsLegend.text = Utils.GetThousandString(_playerInfo.inventory.yellowCoins);
        RedCoinsLegend.text = Utils.GetThousandString(_playerInfo.inventory.redCoins);

        // The table holding the legends is repositioned after a short delay, once the new texts
        // are set.
        NGUITools.FindInParents<UITable>(RedCoinsLegend.gameObject).Invoke("Reposition", 0.001f);
    }

    void UpdateDescription(string content)
    {
        // char category
        if (_currentCategory == 0) return;

        ItemDescription.GetComponentInChildren<UILabel>().text = content;
        ItemDescription.GetComponentInChildren<UIDraggablePanel>().Invoke("ResetPosition", 0.001f);
    }

    void UpdateItemAmount()
    {
        // No selection, or an item not in the inventory, gives null info, which hides the count.
        var itemInfo = _selectedItem != null ? _playerInfo.inventory.GetItem(_selectedItem.StoreItem) : null;

        // The count is shown only in power-ups, for owned and priced items with a positive amount;
        // for example, amount 3 shows "3".
        bool needDisplayItemCount = _currentCategory == 2 && itemInfo != null && itemInfo.amount > 0 &&
            ((_selectedItem.StoreItem.yellowGoldPrice > 0) || (_selectedItem.StoreItem.redGoldPrice > 0));

        ItemCountLabel.gameObject.SetActive(needDisplayItemCount);

        if (needDisplayItemCount)
        {
            ItemCountLabel.text = itemInfo.amount.ToString();
        }
    }

    void UpdateBuyButtons()
    {
        // common conditions

        bool showBuy = _selectedItem == null ? false : // no selection
            _selectedItem.IsLocked ? false : // locked items are only for purchase from IAP
                !((_selectedItem.StoreItem.yellowGoldPrice > 0) || (_selectedItem.StoreItem.redGoldPrice > 0)) ? false : // free items are only for purchase on first time
                    _currentCategory == 2 ? true : // in power up always show
                        !_playerInfo.inventory.HasItem(_selectedItem.StoreItem);

        // calc and save explicitly, used more than once
        var itemInfo = showBuy ? _playerInfo.inventory.GetItem(_selectedItem.StoreItem) : null;

        // check maximum possible items for powerup type
        if (showBuy && itemInfo != null && itemInfo.amount >= 99)
        {
            // At 99 or more the item can't be bought again, so both buy buttons hide.
            showBuy = false;
        }

        // cond is true when the yellow price exceeds the yellow coins; for example, price 500 with
        // 300 coins hides the yellow button and makes the legend pulse.
        bool cond = _selectedItem == null ? false : _playerInfo.inventory.yellowCoins < _selectedItem.StoreItem.yellowGoldPrice;


        // show buttons
        YellowBuy.gameObject.SetActive(showBuy && !cond);

        // animate legend
        YellowCoinsLegend.color = Color.yellow;
        // Each refresh resets the legend colour and starts a fresh tween, which is kept as a
        // ping-pong only when the item could be bought but is unaffordable, and is removed at once
        // otherwise.
        var tween = TweenColor.Begin(YellowCoinsLegend.gameObject, 0.25f, Color.black);
        if (showBuy && cond)
            tween.style = UITweener.Style.PingPong;
        else
            Destroy(tween);

        // same logic for red coins
        cond = _selectedItem == null ? false : _playerInfo.inventory.redCoins < _selectedItem.StoreItem.redGoldPrice;

        // show buttons
        RedBuy.gameObject.SetActive(showBuy && !cond);

        // animate legend
        RedCoinsLegend.color = Color.red;
        tween = TweenColor.Begin(RedCoinsLegend.gameObject, 0.25f, Color.black);
        if (showBuy && cond)
            tween.style = UITweener.Style.PingPong;
        else
            Destroy(tween);
    }

    void UpdateHighlight()
    {
        VisualStoreItem item = null;

        // update only equiped items
        foreach (Transform currTr in GetGrid(_currentCategory).transform)
        {
            item = currTr.GetComponent<VisualStoreItem>();
            // Without a selection, every equipped item is highlighted; with one, only that entry
            // is.
            item.Selected = _selectedItem == null ?
                _playerInfo.inventory.HasItem(item.StoreItem) && _playerInfo.inventory.GetItem(item.StoreItem).IsEquipped :
                item == _selectedItem;
        }
    }

    System.Collections.Generic.List<StoreItem> GetItems(int categoryID, CustomizationStyle optionID)
    {
        System.Collections.Generic.List<StoreItem> items = null;

        // Ids other than 0, 1 and 2 leave the list null.
        switch (categoryID)
        {
            case 0: items = Store.GetInstance().FindCustomizationStyleItems(_playerInfo, optionID); break;
            case 1: items = Store.GetInstance().FindWeapons(_playerInfo); break;
            case 2: items = Store.GetInstance().FindPowerUps(_playerInfo); break;
        }

        return items;
    }

    UIGrid GetGrid(int categoryID)
    {
        switch(categoryID)
        {
            case 0:
                if (_longItemGrid == null)
                    _longItemGrid = LongItemSelector.GetComponentInChildren<UIGrid>();
                return _longItemGrid;
            default:
                if (_shortItemGrid == null)
                    _shortItemGrid = ShortItemSelector.GetComponentInChildren<UIGrid>();
                return _shortItemGrid;
        }
    }

    void BuySelectedItem(bool withRedCoins)
    {
        if (_selectedItem == null) return;

        // A null result means the purchase did not happen, and nothing is refreshed.
        ItemInfo itemInfo = withRedCoins ? _playerInfo.inventory.BuyItemRedCoins(_selectedItem.StoreItem) :
            _playerInfo.inventory.BuyItemYellowCoins(_selectedItem.StoreItem);

        if (itemInfo != null)
        {
            // On success the item is made visible on the character and equipped on it before the
            // preview refresh.
            itemInfo.SetVisible(true, _instancedBody);
            _playerInfo.inventory.Equip(itemInfo, _instancedBody);

            _previewer.Preview(_selectedItem);

            UpdateLegend();
            UpdateBuyButtons();
            UpdateItemAmount();

            // update from "locked" state to usual
            _selectedItem.UpdateVisuals();
        }
    }

    void SelectItem(VisualStoreItem visItem)
    {
        _selectedItem = visItem;

        // Only owned items are equipped, and the call passes null rather than the character.
        if (_playerInfo.inventory.HasItem(_selectedItem.StoreItem))
            _playerInfo.inventory.Equip(_playerInfo.inventory.GetItem(_selectedItem.StoreItem), null);


        _previewer.Preview(visItem);

        UpdateHighlight();
        UpdateBuyButtons();
        UpdateDescription(visItem.StoreItem.description);
        UpdateItemAmount();
    }

    #endregion

    #region UI events

    public void OnChoiceChanged(UIChoices uiChooser)
    {
        // Every UI handler returns at once while the loading indicator is active.
        if (UnitySingleton<LoadingIndicatorManager>.Instance.IsActive)
            return;

        if (uiChooser == CategorySelector)
            OptionSelector.CurrentChoice = 0;

        UpdateCategoryVisuals();
    }

    public void OnItemPressed(GameObject item)
    {
        // busy
        if (UnitySingleton<LoadingIndicatorManager>.Instance.IsActive)
            return;

        var sItem = item.GetComponent<VisualStoreItem>();

        if (_selectedItem != null)
        {
            // if old and new items are the same - do nothing
            if (_selectedItem == sItem)
                return;
        }

        SelectItem(sItem);
    }

    public void OnRedBuyPressed()
    {
        // busy
        if (UnitySingleton<LoadingIndicatorManager>.Instance.IsActive)
            return;

        BuySelectedItem(true);
    }

    public void OnYellowBuyPressed()
    {
        // busy
        if (UnitySingleton<LoadingIndicatorManager>.Instance.IsActive)
            return;

        BuySelectedItem(false);
    }

    public void OnIapStorePressed()
    {
        // busy
        if (UnitySingleton<LoadingIndicatorManager>.Instance.IsActive)
            return;

        InfoHolder.PlayerInfoForDeferredUploading = _playerInfo;
        UnitySingleton<SceneTraversal>.Instance.MoveToStoreIapScene();
    }

    public void OnBackPressed()
    {
        // busy
        if (UnitySingleton<LoadingIndicatorManager>.Instance.IsActive)
            return;

        InfoHolder.PlayerInfoForDeferredUploading = _playerInfo;
        UnitySingleton<SceneTraversal>.Instance.MoveToSaloonScene();
    }

    #endregion
}
