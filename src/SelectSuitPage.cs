/*
 * Drives a suit selection screen: a bar of suits that the first touch drags sideways, with check
 * marks, level sprites and upgrade buttons refreshed from PlayerData. Awake wires the click
 * handlers, show refreshes the state, and Update scrolls the bar only while m_inputActive is true.
 * Opening the upgrade or all-items sub-page clears m_inputActive and hands FlowManager's
 * return-key handler to that page. When either sub-page exits, suitUpgradePageExit restores input,
 * refreshes the state and takes the return key back. Closing hides the object and raises OnExit.
 */
using UnityEngine;
using System.Collections;
using System;

public class SelectSuitPage : MonoBehaviour
{
    /// <summary>
    /// Raised by closePress after the page is hidden; it is null-checked, so no subscriber is
    /// required.
    /// </summary>
    public Action OnExit;

    public GameObject m_leftTop;
    public GameObject m_rightBottom;

    /// <summary>
    /// updateSuitState walks m_checkMarks and indexes m_upgradeIconsInSelectPage, m_suits, m_leves
    /// and m_buttons with the same index, so each must be at least as long.
    /// </summary>
    public GameObject[] m_checkMarks;
    public GameObject[] m_suits;
    public GameObject[] m_upgradeIconsInSelectPage;

    public Transform m_suitsBarRoot;

    public Transform m_leftPosAnchor;
    public Transform m_rightPosAnchor;

    /// <summary>
    /// Touches whose screen y falls outside the band between these two points are ignored for
    /// scrolling.
    /// </summary>
    public Transform m_scollUpBound;
    public Transform m_scollDownBound;

    /// <summary>
    /// Only the first and last anchors are read; they are compared with the left and right anchors
    /// to detect overscroll.
    /// </summary>
    public Transform[] m_suitAnchor;
    public SpriteEffect[] m_buttons;
    public SpriteEffect[] m_leves;

    public ClickBehaviour[] m_checkClick;
    public ClickBehaviour[] m_buttonClick;
    public ClickBehaviour m_closeClick;
    public ClickBehaviour m_allItemClick;

    public SuitUpgradePage m_suitUpgradePage;

    public AllItemPage m_allItemPage;

    public MenuPage m_menuPage;

    private PlayerData m_playerData;

    private bool m_lastMousePress = false;

    private Vector3 m_lastMousePos = Vector3.zero;

    private float m_scollScreenUpBound;

    private float m_scollScreenDownBound;

    /// <summary>
    /// Cleared while a sub-page is open; this stops scrolling and makes every click handler here
    /// return early.
    /// </summary>
    private bool m_inputActive = true;

    /// <summary>
    /// Passed to setBackgroundLayer while the upgrade page is open; layer 6 is set again on exit.
    /// </summary>
    private int m_hideLayer = 29;

    // Use this for initialization
    void Awake()
    {
        m_playerData = PlayerData.Instance;
        int suitCount = m_checkClick.Length;
        // Both loops use the length of m_checkClick, so m_buttonClick needs at least that many
        // entries.
        for (int i = 0; i < suitCount; i++)
        {
            m_checkClick[i].OnClick += selectSuitPress;
        }
        for (int i = 0; i < suitCount; i++)
        {
            m_buttonClick[i].OnClick += suitUpgradePress;
        }
        m_closeClick.OnClick += closePress;
        m_allItemClick.OnClick += allItemPress;
        m_suitUpgradePage.OnExit += suitUpgradePageExit;
        // Both sub-pages share one exit handler, so leaving the all-items page also sets
        // background layer 6.
        m_allItemPage.OnExit += suitUpgradePageExit;
    }

    void Start()
    {
    
    }

    // Update is called once per frame
    void Update()
    {
        if (m_inputActive)
        {
            updateSuitBar();
        }
    }

    public void show()
    {
        this.gameObject.SetActive(true);
        updateSuitState();
    }

    public void hide()
    {
        this.gameObject.SetActive(false);
    }

    public void returnKeyPress()
    {
        // Passing null is harmless because closePress never reads its argument.
        closePress(null);
    }

    private void updateSuitBar()
    {
        bool mousePress = false;
        Vector3 mousePos = Vector3.zero;

        // Only touch input is read; the first touch drives the scroll.
        mousePress = Input.touchCount > 0;
        if (mousePress)
        {
            mousePos = Input.GetTouch(0).position;
            m_scollScreenUpBound = Camera.main.WorldToScreenPoint(m_scollUpBound.position).y;
            m_scollScreenDownBound = Camera.main.WorldToScreenPoint(m_scollDownBound.position).y;
            if (mousePos.y < m_scollScreenDownBound ||
               mousePos.y > m_scollScreenUpBound)
            {
                mousePress = false;
            }
        }

        if (mousePress)
        {
            // When a touch begins, the last position is seeded with the current one so the first
            // frame moves nothing.
            if (m_lastMousePress == false)
            {
                m_lastMousePos = mousePos;
            }
        }
        else
        {
            if (m_lastMousePress)
            {
                // Stops the scroll sound when the touch ends.
                FXManager.Instance.endAudioEffect();
            }
        }

        float rate = 1.0f;
        bool leftTrigger = true;

        // rate damps dragging past an end: InverseLerp(3, 0, d) gives 1 at d = 0 and 0 at d ≥ 3.
        // For example, a first anchor 1.5 units right of the left anchor gives rate 0.5, which
        // halves the drag.
        if (m_suitAnchor[0].position.x > m_leftPosAnchor.position.x)
        {
            rate = Mathf.InverseLerp(3, 0, m_suitAnchor[0].position.x - m_leftPosAnchor.position.x);
        }
        else if (m_suitAnchor[m_suitAnchor.Length - 1].position.x < m_rightPosAnchor.position.x)
        {
            leftTrigger = false;
            rate = Mathf.InverseLerp(3, 0, m_rightPosAnchor.position.x - m_suitAnchor[m_suitAnchor.Length - 1].position.x);
        }

        if (!Common.compareVector3(m_lastMousePos, mousePos, 0.000001f)
            && mousePress)
        {
            // Converts 0.01 world units per screen pixel, scaled by rate; a 100 px drag at rate 1
            // moves the bar 1 unit.
            float deltaPos = (mousePos.x - m_lastMousePos.x) * 0.01f * rate;
            m_suitsBarRoot.Translate(new Vector3(deltaPos,0,0));
            FXManager.Instance.beginAudioEffect(FXManager.AudioEffectType.Scroll_Shift);
        }
        
        // Once released while overscrolled, the bar moves 20% of the remaining gap each frame. A 2
        // unit gap closes by 0.4 units, then by 0.32 units, and so on.
        if (rate < 1.0f && !mousePress)
        {
            float deltaPos = -(m_suitAnchor[0].position.x-m_leftPosAnchor.position.x);
            if (!leftTrigger)
            {
                deltaPos = m_rightPosAnchor.position.x - m_suitAnchor[m_suitAnchor.Length - 1].position.x;
            }
            m_suitsBarRoot.Translate(new Vector3(deltaPos*0.2f, 0, 0));
        }
        


        m_lastMousePress = mousePress;
        m_lastMousePos = mousePos;
    }

    void updateSuitState()
    {
        int count = m_checkMarks.Length;

        System.Collections.Generic.List<bool> materialEnableArray = m_menuPage.getMaterialEnableArray();

        for (int i = 0; i < count; i++)
        {
            m_checkMarks[i].renderer.enabled = (i == m_playerData.CurSuit);
            m_upgradeIconsInSelectPage[i].SetActive(materialEnableArray[i]);
            // The level is read at GemType.SUIT1 + i, so suit gem types are expected to be
            // consecutive. Level 0 hides the level sprite, shows button sprite 1 and blacks out
            // the suit. Level 10 hides the button. Any other level shows level sprite level − 1
            // and button sprite 0.
            int suitLevel = (int)m_playerData.getItem(GemType.SUIT1 + i);
            if (suitLevel == 0)
            {
                m_leves[i].gameObject.SetActive(false);
                m_buttons[i].changeSprite(1);
                m_suits[i].renderer.material.color = Color.black;
            }
            else if (suitLevel == 10)
            {
                m_buttons[i].gameObject.SetActive(false);
                m_suits[i].renderer.material.color = Color.white;
                m_leves[i].gameObject.SetActive(true);
                m_leves[i].changeSprite(suitLevel - 1);
            }
            else
            {
                m_suits[i].renderer.material.color = Color.white;
                m_leves[i].gameObject.SetActive(true);
                m_leves[i].changeSprite(suitLevel - 1);
                m_buttons[i].changeSprite(0);
            }
        }

    }

    void selectSuitPress(ClickBehaviour cb)
    {
        if (!m_inputActive)
        {
            return;
        }
        FXManager.Instance.endAudioEffect();
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);

        // The index is the last character of the clicked object's name minus one, so a name ending
        // in "3" gives index 2. Only the digits 1–9 can be expressed.
        string indexstr = cb.name.Substring(cb.name.Length - 1);
        int index = int.Parse(indexstr) - 1;
        int suitLevel = (int)m_playerData.getItem(GemType.SUIT1 + index);
        // Suits at level 0 cannot be chosen, and picking the current suit changes nothing.
        if (suitLevel != 0)
        {
            if (index != m_playerData.CurSuit)
            {
                m_checkMarks[index].renderer.enabled = true;
                m_checkMarks[m_playerData.CurSuit].renderer.enabled = false;
                // The new choice is saved and the menu's player model is refreshed.
                m_playerData.CurSuit = index;
                m_playerData.save();
                m_menuPage.updatePlayerModel();
            }
        }
    }

    void closePress(ClickBehaviour cb)
    {
        if (!m_inputActive)
        {
            return;
        }
        FXManager.Instance.endAudioEffect();
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        hide();
        if (OnExit != null)
        {
            OnExit();
        }
    }

    void suitUpgradePress(ClickBehaviour cb)
    {
        if (!m_inputActive)
        {
            return;
        }
        string indexstr = cb.name.Substring(cb.name.Length - 1);
        int index = int.Parse(indexstr) - 1;
        // Opens the upgrade page for the suit, disables this page's input and routes the return
        // key to the sub-page.
        m_suitUpgradePage.show(index);
        m_inputActive = false;
        FXManager.Instance.endAudioEffect();
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        FXManager.Instance.setBackgroundLayer(m_hideLayer);
        FlowManager.Instance.ReturnKeyPress = m_suitUpgradePage.returnKeyPress;
    }

    void allItemPress(ClickBehaviour cb)
    {
        if (!m_inputActive)
        {
            return;
        }
        // Same as the upgrade path, but the background layer is left unchanged.
        m_allItemPage.show();
        m_inputActive = false;
        FXManager.Instance.endAudioEffect();
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        FlowManager.Instance.ReturnKeyPress = m_allItemPage.returnKeyPress;
    }

    void suitUpgradePageExit()
    {
        // Undoes what the sub-page openers changed and refreshes the state, since levels may have
        // changed meanwhile.
        m_inputActive = true;
        FXManager.Instance.endAudioEffect();
        updateSuitState();
        FlowManager.Instance.ReturnKeyPress = returnKeyPress;

        FXManager.Instance.setBackgroundLayer(6);
    }
}
