/*
 * Runs one shop entry for a pre-run item as a toggle. Checking it takes the item's price from the
 * player's coins and sets the item's game flag, and unchecking it, or calling cancelPurchase,
 * refunds m_price and clears the flag. init must run first, since it wires the toggle and derives
 * the item index from the object's name.
 */
using UnityEngine;
public class ItemFeild : MonoBehaviour
{
    public UIToggle m_toggle;
    public UISprite m_iconSprite;
    public UISprite m_nameSprite;
    public UILabel  m_nameText;
    public UILabel  m_functionText;
    public UILabel  m_priceText;


    public bool Enable
    {
        set { m_enable = value; }
        get { return m_enable; }
    }
    
    private bool m_init;
    private bool m_pressed;
    private bool m_enable = true;
    private int m_index;
    private int m_price;
    private PlayerData m_playerData;

    public void init()
    {
        EventDelegate.Add(m_toggle.onChange, onValueChange);

        // The index comes from the last character of the object name, minus one. For example,
        // "Item3" gives 2, so names must end in a digit from 1 to 9.
        m_index = int.Parse(name.Substring(name.Length - 1)) - 1;

        GameData.setUILabelTextFromCSV(m_nameText, m_index);
        GameData.setUILabelTextFromCSV(m_functionText, m_index);

        m_price = GameData.ItemPrice[m_index];
        m_priceText.text = m_price.ToString();
        m_playerData = PlayerData.Instance;

        m_iconSprite.color = Color.gray;
        m_nameSprite.color = Color.gray;
        m_priceText.color = Color.black;
        m_init = true;
    }

    public void refreshPrice()
    {
        int curSuit = m_playerData.CurSuit;
        int discount = 0;
        // Only suit 4 gives a discount, as a percentage read from the suit effect table for the
        // current suit level. For example, price 150 with discount 20 gives FloorToInt(150 × 0.8)
        // = 120.
        if(curSuit == 4)
        {
            discount = GameData.m_suitEffectList[m_playerData.getCurSuitLevel() - 1][curSuit][0];
        }
        m_price = Mathf.FloorToInt(GameData.ItemPrice[m_index] * ((100.0f - discount) / 100.0f));
        m_priceText.text = m_price.ToString();
    }

    public void cancelPurchase()
    {
        if (m_pressed)
        {
            m_pressed = false;
            m_toggle.value = false;
            m_iconSprite.color = Color.gray;
            m_nameSprite.color = Color.gray;
            m_priceText.color = Color.black;
            m_playerData.addCoin(m_price);
            GameData.removeGameItemFlags((GameData.GameItem)m_index);
        }
    }

    private void onValueChange()
    {
        // Ignored before init and while the page has disabled entries to show hints.
        if (!m_init || !m_enable)
        {
            return;
        }
        if (!m_toggle.value && m_pressed)
        {
            m_pressed = false;
            m_iconSprite.color = Color.gray;
            m_nameSprite.color = Color.gray;
            m_priceText.color = Color.black;
            m_playerData.addCoin(m_price);
            GameData.removeGameItemFlags((GameData.GameItem)m_index);
            if (FXManager.Instance != null)
            {
                FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
            }
        }       
        else if (!m_pressed && m_toggle.value)
        {
            if (m_playerData.getCoin() >= m_price)
            {
                m_playerData.addCoin(-m_price);
            }
            else
            {
                // Resetting the value fires this handler again, but with the toggle off and
                // nothing bought, neither branch runs.
                m_toggle.value = false;
                return;
            }
            m_pressed = true;
            m_iconSprite.color = Color.white;
            m_nameSprite.color = Color.white;
            m_priceText.color = Color.yellow;
            GameData.addGameItemFlags((GameData.GameItem)m_index);
            if (FXManager.Instance != null)
            {
                FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
            }                   
        }
    }
}
