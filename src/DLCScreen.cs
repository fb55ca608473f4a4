/*
 * Shows a vertical, draggable list of store buttons, one per in-app item built in
 * InitDefaultItems, and keeps a title showing which item is nearest the screen middle. Start
 * builds the item list once, and AddButtons destroys and rebuilds every button from that list each
 * time the screen becomes active. Each button carries its item's store id as a string, and
 * PurchaseDLC matches that string back to an item and starts a purchase through
 * InAppPurchaseValidator. Only one purchase runs at a time: m_currentlyPurchasingItem is held
 * until PurchaseDelegate reports a result. Restore asks the validator to restore purchases, then
 * acquires every DLC id with a positive purchase count.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// DLC Screen
/// </summary>
public class DLCScreen : BasicScreen
{
    /// <summary>
    /// One store entry: the store id, the quantity to buy, the string key for the description, the
    /// sprite name for the screenshot, and the price text.
    /// </summary>
    private class InAppPurchaseItem_c
    {
        public InAppPurchaseValidator.InAppPurchaseID_e m_itemStoreId;
        public int m_quantity;
        public string m_labelStr;
        public string m_priceString;
        public string m_storeSpriteName;

        public InAppPurchaseItem_c(InAppPurchaseValidator.InAppPurchaseID_e storeId, int quantity, string labelStr,string storeSpriteShot)
        {
            m_itemStoreId = storeId;
            m_quantity = quantity;
            m_labelStr = labelStr;
            m_storeSpriteName = storeSpriteShot;
            // The price is read once here and read again in AddButtons, so the label shows the
            // validator's latest price each time the buttons are rebuilt.
            m_priceString = InAppPurchaseValidator.Instance.GetPriceAsString(storeId);
        }
    }

    public GameObject m_storeItemBtnPrefab;//prefab used
    public string m_dlcPanelName;//name of the panel defining the spacing
    public UILabel m_dlcTitle;
    public List<DefaultButton> m_buttons;
    public GameObject m_restoreButton;
    /// <summary>
    /// Guards Start so the item list is built only once; OnBecameActive rebuilds only the buttons.
    /// </summary>
    bool m_bCreatedButtons = false;

    //purchaseindex
    int m_currentIdx;
    
    //actual content panel
    GameObject m_panel;
    UIDraggablePanel m_dragPanelScript;
    private List<InAppPurchaseItem_c> m_storeItems;//list of storeItems    
    private InAppPurchaseItem_c m_currentlyPurchasingItem;
    /// <summary>
    /// A world-space y value; UpdateTitle compares each button's world y with it to decide which
    /// item is current.
    /// </summary>
    public float CAMERA_SCREEN_MID;

    private void InitDefaultItems()
    {
        m_storeItems = new List<InAppPurchaseItem_c>();
        m_storeItems.Add(new InAppPurchaseItem_c(InAppPurchaseValidator.InAppPurchaseID_e.IAP_DA_DRED, 1, "S_DREADNOUGHT_STORE_DESC", "StoreShot_Dreadnaught"));
        m_storeItems.Add(new InAppPurchaseItem_c(InAppPurchaseValidator.InAppPurchaseID_e.IAP_DA_TERMINATOR, 1, "S_TERMINATOR_STORE_DESC", "StoreShot_Terminator"));
        m_storeItems.Add(new InAppPurchaseItem_c(InAppPurchaseValidator.InAppPurchaseID_e.IAP_ORKS_STORMBOYANDWARPATH, 1, "S_STORMBOYANDWARPATH_STORE_DESC", "Storeshot_Stormboyz"));
        m_storeItems.Add(new InAppPurchaseItem_c(InAppPurchaseValidator.InAppPurchaseID_e.IAP_ORKS_BADORKS, 1, "S_BAD_MOONS_STORE_DESC", "Storeshot_BadMoons"));
        m_storeItems.Add(new InAppPurchaseItem_c(InAppPurchaseValidator.InAppPurchaseID_e.IAP_ORKS_DEATHORKS, 1, "S_DEATH_SKULLS_STORE_DESC", "Storeshot_DeathSkulls"));
        m_storeItems.Add(new InAppPurchaseItem_c(InAppPurchaseValidator.InAppPurchaseID_e.IAP_IMPG, 1, "S_IMP_FACTION_STORE_DESC", "Storeshot_ImperialGaurd"));
    }

    protected override void Start()
    {
        // The item list must exist before AddButtons, which reads m_storeItems to create the
        // buttons.
        if (!m_bCreatedButtons)
        {
            InitDefaultItems();
            AddButtons();
            m_bCreatedButtons = true;
        }
        base.Start();
    }

    protected override void OnBecameActive()
    {
        AddButtons();
    }

    void Update()
    {
        UpdateTitle();
    }

    /// <summary>
    /// Runs every frame. Example: with 6 buttons, if i = 4 is closest the title reads 2/6, and if i
    /// = 0 is closest it reads 6/6. Buttons are added with rising y, so the highest button counts
    /// as 1.
    /// </summary>
    void UpdateTitle()
    {   
        //display 'current' DLC page
        //nearest item to screen middle is counted
        
        //reset it first up
        m_currentIdx = 1;
        
        //find nearest button

        if(m_dragPanelScript != null && m_buttons != null)
        {
            float dist = float.MaxValue;
            for( int i=0; i < m_buttons.Count; i++)
            {
                DefaultButton attempt = m_buttons[i];                
                float testDist = Mathf.Abs(attempt.transform.position.y - CAMERA_SCREEN_MID);

                if(testDist < dist)
                {
                    //current index
                    dist = testDist;
                    // Counts from the end of the list: for 6 buttons, i = 5 gives 1 and i = 0
                    // gives 6.
                    m_currentIdx = m_buttons.Count - i;
                }
            }
        }

        //display current/total
        if(m_dlcTitle != null && m_storeItems != null)
        {
            // The total comes from the item list, not the button list; the two differ only if a
            // prefab has no DefaultButton.
            m_dlcTitle.text = StringDB.Get("S_DLC") + " " + m_currentIdx +"/"+ m_storeItems.Count;
        }
    }

    private void FindDLCPanel()
    {
        // GetComponentsInChildren also returns this object's own transform, and the first
        // transform whose name matches wins. If none matches, m_panel keeps its earlier value.
        Transform[] panels = gameObject.transform.GetComponentsInChildren<Transform>();
        foreach (Transform element in panels)
        {
            if (element.gameObject.name == m_dlcPanelName)
            {
                m_panel = element.gameObject;
                return;
            }
        }
    }
    
    /// <summary>
    /// Fully rebuilds the list: old buttons are hidden and destroyed, then one button is created
    /// per store item in list order.
    /// </summary>
    private void AddButtons()
    {
        if (m_buttons != null)
        {
            for (int i = 0; i < m_buttons.Count; i++)
            {
                NGUITools.SetActive(m_buttons[i].gameObject, false);
                GameObject.Destroy(m_buttons[i].gameObject);
            }
            m_buttons.Clear();
        }
        m_buttons = new List<DefaultButton>();
        FindDLCPanel();
        
        if (m_panel != null)
        {
            m_dragPanelScript = m_panel.GetComponent<UIDraggablePanel>();
            m_dragPanelScript.ResetPosition();
            Vector3 pos = new Vector3();
            // Stacking starts at half the screen height, in panel-local units.
            pos.y = Screen.height * .5f;
            pos.z = .5f;
            foreach (InAppPurchaseItem_c item in m_storeItems)
            {
                GameObject storeItemButton = NGUITools.AddChild(m_panel, m_storeItemBtnPrefab);
                storeItemButton.name = item.m_labelStr + " Button";

                UISlicedSprite[] renderers = TransformExtensions.GetAllComponentsInChildren<UISlicedSprite>(storeItemButton);

                foreach(var sprite in renderers)
                {
                    if(sprite.name == "Border")
                    {
                        // pos is shared across the whole loop, so each new button sits higher than
                        // the last by half the height of every sprite named Border it contains.
                        // Example: Screen.height 768 and one Border of height 200 per button give
                        // y = 484, 584, 684 and so on.
                        pos.y += sprite.transform.localScale.y * 0.5f;
                    }
                }

                storeItemButton.transform.localPosition = pos;
                DefaultButton defaultBtn = storeItemButton.GetComponentInChildren<DefaultButton>();
                if (defaultBtn != null)
                {
                    m_buttons.Add(defaultBtn);
                    UILabel[] labels = TransformExtensions.GetAllComponentsInChildren<UILabel>(defaultBtn);
                    foreach (UILabel label in labels)
                    {
                        if (label.name == "ItemDescLabel")
                        {
                            label.text = StringDB.Get(item.m_labelStr);
                        }
                        else if (label.name == "PriceLabel")
                        {
                            // Reads the price again from the validator so the label reflects the
                            // current store price, not the one cached at construction.
                            item.m_priceString = InAppPurchaseValidator.Instance.GetPriceAsString(item.m_itemStoreId);
                            label.text = item.m_priceString;
                        }
                    }
                    
                    UISprite[] sprites = TransformExtensions.GetAllComponentsInChildren<UISprite>(defaultBtn);
                    foreach (UISprite sprite in sprites)
                    {
                        if (sprite.name == "StoreShotSprite")
                        {
                            sprite.spriteName = item.m_storeSpriteName;
                        }
                    }

                    //when pressed snips 
                    defaultBtn.target = this.gameObject;
                    defaultBtn.functionName = "PurchaseDLC";
                    // The store id's enum name is attached to the button; PurchaseDLC matches it
                    // against each item's id ToString to find the item.
                    defaultBtn.SetExtraFunctionData(item.m_itemStoreId.ToString());
                }
            }
            
            m_dragPanelScript.ResetPosition();
            // The panel is reset after all buttons are added so its bounds include them, then
            // scrolled by a fixed amount.
            m_dragPanelScript.Scroll(-.75f);
        }
    }

    public void PurchaseDLC(GameObject button)
    {
        if (button != null)
        {
            // Presses are ignored while a purchase is pending; PurchaseDelegate clears the field
            // to allow the next one.
            if (m_currentlyPurchasingItem != null)
            {
                return;
            }
            
            DefaultButton btn = button.GetComponentInChildren<DefaultButton>();
            if (btn != null)
            {
                InAppPurchaseItem_c item = m_storeItems.Find(e => (e.m_itemStoreId.ToString() == btn.GetExtraFunctionData()));
                if (item != null)
                {
                    m_currentlyPurchasingItem = item;
                    InAppPurchaseValidator.Instance.PurchaseThing(item.m_itemStoreId, item.m_quantity, PurchaseDelegate);
                }
            }
        }
    }

    void PurchaseDelegate(BaseInAppPurchaseValidator.InAppPurchaseResult_e result)
    {
        if (result == BaseInAppPurchaseValidator.InAppPurchaseResult_e.IAR_SUCCESS)
        {   
            Analytics.Instance.TrackEvent(Analytics.TrackingEventCategories_e.TEC_PURCHASE, m_currentlyPurchasingItem.m_itemStoreId.ToString(), "Purchased product", 0);

            if (m_currentlyPurchasingItem != null)
            {
                // Ids at or below zero count as XP boosters, and positive ids count as DLC;
                // RestorePurchasesComplete uses the same split.
                if (((int)m_currentlyPurchasingItem.m_itemStoreId) <= 0)//It's an xpbooster
                {
                    Game.XPBOOSTER.BoosterPurchased(m_currentlyPurchasingItem.m_itemStoreId);
                }
                else//It's a DLC
                {
                    Game.AquireDLC(m_currentlyPurchasingItem.m_itemStoreId.ToString(), false, false);
                }
            }
        }
        // Cleared on every result, success or not, which ends the single-purchase lock.
        m_currentlyPurchasingItem = null;
    }
    
    void OnRestorePressed()
    {
        InAppPurchaseValidator.Instance.RestorePurchases(RestorePurchasesComplete);
    }
    
    void RestorePurchasesComplete()
    {
        // Walks every value of the id enum, but only ids above zero with a positive purchase count
        // are acquired, so boosters are not restored here.
        foreach(InAppPurchaseValidator.InAppPurchaseID_e item in System.Enum.GetValues(typeof(InAppPurchaseValidator.InAppPurchaseID_e)))
        {
            int tempNumber = InAppPurchaseValidator.Instance.GetNumberPurchased(item);
            if(tempNumber > 0 && ((int)item) > 0)//It's a DLC
            {
                Game.AquireDLC(item.ToString(),false,false);
            }
        }
    }
    
    void OnMainMenuPressed()
    {
        m_frontEnd.ChangeScreen("InterfaceMainMenu");
    }
}
