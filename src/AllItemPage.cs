/*
 * Fills fifteen number displays from consecutive player item counts, starting at
 * GameData.Item.Scene1_head, each time the page is shown. The close button or the return key plays
 * a button sound, hides the page and raises OnExit.
 */
using UnityEngine;

public class AllItemPage : MonoBehaviour
{
    public System.Action OnExit;

    public UINumber[] m_items;

    public ClickBehaviour m_close;

	// Use this for initialization
	void Start ()
    {
        m_close.OnClick += exitClick;
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    public void show()
    {
        gameObject.SetActive(true);
        updateInfo();
    }
 
    public void hide()
    {
        gameObject.SetActive(false);
        if(OnExit != null)
        {
            OnExit();
        }
    }

    public void returnKeyPress()
    {
        exitClick(null);
    }
    
    void updateInfo()
    {
        PlayerData playerData = PlayerData.Instance;
        // m_items needs at least 15 entries; entry i shows item Scene1_head + i.
        for(int i = 0; i < 15; i++)
        {
            m_items[i].SetNumber((int)playerData.getItem((int)GameData.Item.Scene1_head + i));
        }
    }

    void exitClick(ClickBehaviour cb)
    {
        FXManager.Instance.playAudioEffect(FXManager.AudioEffectType.Button_Down);
        hide();
    }
}
