using UnityEngine;

/// <summary>
/// StorePage.
/// </summary>
public class StorePage : UIPage
{
    public Transform m_itemBarRoot;         // Root transform of item bar.
    public Transform m_leftPosAnchor;       // Left screen bound.
    public Transform m_rightPosAnchor;      // Right screen bound.
    public Transform m_scollUpBound;        // Scoll touch area up bound.
    public Transform m_scollDownBound;      // Scoll touch area down bound.
    public Transform[] m_itemAnchors;       // Item anchors.
    public TextMesh[] m_priceTexts;         // Price TextMesh of 5 items.
    public MeshRenderer[] m_amoutTextRenderers; // For set Color.
    public MeshRenderer[] m_priceTextRenderers; // For set Color.
    public ClickBehaviour[] m_itemCBs;          // Click behaviour.

    private string[] m_itemNames;                // 5 item name.
    private float m_scollScreenUpBound;     // Screen coordinate of scoll touch area up bound.
    private float m_scollScreenDownBound;   // Screen coordinate of scoll touch area down bound.

    private bool m_lastMousePress;          // Weather last mouse down state.
    private Vector3 m_lastMousePos = Vector3.zero;  // Last mouse position.

    private bool m_scollMoving;             // indicate weather scolling.


    #region GameLoop

    /// <summary>
    /// Update.
    /// </summary>
    void Update()
    {
        updateSuitBar();
    }

    /// <summary>
    /// Init.
    /// </summary>
    public override void pageInit()
    {
        // Set color of label.
        foreach (MeshRenderer curRenderer in m_priceTextRenderers)
        {
            curRenderer.material.color = Color.black;
        }
        foreach (MeshRenderer curRenderer in m_amoutTextRenderers)
        {
            curRenderer.material.color = Color.black;
        }

        IAPManager iapManager = IAPManager.Instance;
        // Exactly five packs. Their order matches the digit at the end of each item button's name.
        m_itemNames = new string[5] {IAPManager.SELSATIA_RICEBALL_PACK1,
                                        IAPManager.SELSATIA_RICEBALL_PACK2, 
                                        IAPManager.SELSATIA_RICEBALL_PACK3, 
                                        IAPManager.SELSATIA_RICEBALL_PACK4, 
                                        IAPManager.SELSATIA_RICEBALL_PACK5};
        // Prices are written only when the store reports exactly five items. Otherwise the labels
        // keep their editor text.
        if (iapManager.ItemDict.Count == 5)
        {
            for (int i = 0; i < 5; i ++)
            {
                m_priceTexts[i].text = iapManager.ItemDict[m_itemNames[i]].MarketPriceAndCurrency;
            }
        }

        foreach (ClickBehaviour curItem in m_itemCBs)
        {
            curItem.OnClick += onPurchaseItemClick;
        }
    }

    /// <summary>
    /// When page hide.
    /// </summary>
    public override void pageHide()
    {
        // Hides the page, disables input and notifies listeners.
        InputActive = false;
        gameObject.SetActive(false);
        OnPageClose();
    }

    /// <summary>
    /// When page show.
    /// </summary>
    public override void pageShow()
    {
        gameObject.SetActive(true);
        InputActive = true;
    }

    /// <summary>
    /// When return key pressed.
    /// </summary>
    public override void returnKeyPress()
    {
        onCloseButtonClick();
    }
    #endregion

    /// <summary>
    /// Update suits bar, if press and drag, than scoll.
    /// </summary>
    void updateSuitBar()
    {
        if (!InputActive)
        {
            return;
        }
        bool mousePress = false;
        Vector3 mousePosition = Vector3.zero;

        // Only the first touch drives scrolling.
        mousePress = Input.touchCount > 0;
        if (mousePress)
        {
            mousePosition = Input.GetTouch(0).position;
            // Calculate the range where user can drag the suit bars.
            m_scollScreenUpBound = Camera.main.WorldToScreenPoint(m_scollUpBound.position).y;
            m_scollScreenDownBound = Camera.main.WorldToScreenPoint(m_scollDownBound.position).y;
            // A touch outside the vertical band counts as released.
            if (mousePosition.y < m_scollScreenDownBound || mousePosition.y > m_scollScreenUpBound)
            {
                mousePress = false;
            }
        }

        // Down
        if (mousePress)
        {
            if (!m_lastMousePress)
            {
                // On touch start the last position is set to the current one, so the first frame
                // moves nothing.
                m_lastMousePos = mousePosition;
            }
        }
        // Up
        else if (m_lastMousePress)
        {
            FXManager.Instance.endAudioEffect();
            // Clearing this lets item clicks through again after a drag.
            m_scollMoving = false;
        }

        // Last suit at the left bottom of the screen or last one at the right bottom.
        float scaleFactor = 1;
        bool beyondRight = true;
        if (m_itemAnchors[0].position.x > m_leftPosAnchor.position.x)
        {
            // Resistance when the bar is pulled past a bound: a gap of 0 gives 1, 1.5 gives 0.5,
            // and 3 or more gives 0.
            scaleFactor = Mathf.InverseLerp(3, 0, m_itemAnchors[0].position.x - m_leftPosAnchor.position.x);
        }
        else if (m_itemAnchors[m_itemAnchors.Length - 1].position.x < m_rightPosAnchor.position.x)
        {
            beyondRight = false;
            scaleFactor = Mathf.InverseLerp(3, 0, m_rightPosAnchor.position.x - m_itemAnchors[m_itemAnchors.Length - 1].position.x);
        }

        // Drag suit bar horizontally.
        if (!Common.compareVector3(m_lastMousePos, mousePosition, 1) && mousePress)
        {
            // 50 px of finger travel at scaleFactor 0.5 moves the bar 0.25 units.
            float dragOffset = (mousePosition.x - m_lastMousePos.x) * 0.01f * scaleFactor;
            m_itemBarRoot.Translate(new Vector3(dragOffset, 0, 0));
            FXManager.Instance.beginAudioEffect(FXManager.AudioEffectType.Scroll_Shift);
            m_scollMoving = true;
        }

        // Elastic back to screen bound when mouse up with suits bar still offscreen.
        if (scaleFactor < 1 && !mousePress)
        {
            float dragOffset = -(m_itemAnchors[0].position.x - m_leftPosAnchor.position.x);
            if (!beyondRight)
            {
                dragOffset = m_rightPosAnchor.position.x - m_itemAnchors[m_itemAnchors.Length - 1].position.x;
            }
            // Closes 20% of the remaining gap per frame. A 2-unit gap becomes 1.6, then 1.28, and
            // so on.
            m_itemBarRoot.Translate(new Vector3(dragOffset * 0.2f, 0, 0));
        }

        // save temporary variable
        m_lastMousePress = mousePress;
        m_lastMousePos = mousePosition;
    }

    #region Button

    void onCloseButtonClick()
    {
        pageHide();
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
    }

    void onPurchaseItemClick(ClickBehaviour cb)
    {
        // Ignored during a drag, so lifting a finger over an item does not start a purchase.
        if (!InputActive || m_scollMoving)
        {
            return;
        }
        FXManager.Instance.endAudioEffect();
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);

        // The last character of the item name picks the pack. "Item4" buys m_itemNames[3].
        string itemName = cb.name.Substring(cb.name.Length - 1);
        int index = int.Parse(itemName) - 1;
        IAPManager.Instance.purchase(m_itemNames[index]);
    }
    #endregion
}
