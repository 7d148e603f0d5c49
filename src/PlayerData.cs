/*
 * Keeps the player's persistent state as a singleton. This state is a float array of item values
 * indexed by GameData.Item (coins, suit levels and others), the rice ball stock with its recharge
 * time, tutorial flags, score and language. save turns the object into one PlayerPrefs string
 * through Common.toString, and load reads it back through Common.fromString. load treats a zero
 * first-suit level as a fresh profile and initializes it; otherwise it migrates a save whose
 * version differs. Every rice ball change saves immediately and raises OnRiceBallValueChange.
 */
using UnityEngine;
using System;

public class PlayerData : MonoSingleton<PlayerData>  {

    /// <summary>
    /// Current save format; load compares it with m_curVersion to decide whether to migrate.
    /// </summary>
    private const string Version = "3";

    private const string Key = "PlayerData";

    /// <summary>
    /// Compared with Version in load; the suit conversion in oldSuitInit runs only while this is
    /// still "1".
    /// </summary>
    private string m_curVersion = "1";

    /// <summary>
    /// versionInit replaces this array with one of the current GameData.m_maxItem length and copies
    /// the old values into it.
    /// </summary>
    private float[] m_items = new float[GameData.m_maxItem];

    public System.Action OnRiceBallValueChange;

    public int CurSuit
    {
        set;
        get;
    }

    public int CurRiceBallNumber
    {
        private set;
        get;
    }

    /// <summary>
    /// true 有教學
    /// </summary>
    public bool HasTutorial
    {
        get;
        set;
    }

    /// <summary>
    /// true 已經有教學
    /// </summary>
    public bool FinishInGameTutorial
    {
        get;
        set;
    }

    public bool FinishMenuTutorial
    {
        get;
        set;
    }

    public float Score
    {
        set;
        get;
    }

    public string Language
    {
        set;
        get;
    }

    public DateTime RiceBallUseTime
    {
        set;
        get;
    }

    public override void Awake()
    {
        base.Awake();
    }

    public void setItem(int index, float value)
    {
        // Indices at or beyond the item count are ignored.
        if(index >= GameData.m_maxItem)
        {
            return;
        }
        m_items[index] = value;
    }

    public void addItem(int index, float value)
    {
        if (index >= GameData.m_maxItem)
        {
            return;
        }
        m_items[index] += value;
    }

    public float getItem(int index)
    {
        if (index >= GameData.m_maxItem)
        {
            // Returns -1 for an out-of-range index.
            return -1;
        }
        return m_items[index];
    }

    public int getCoin()
    {
        return (int)m_items[(int)GameData.Item.Coin];
    }

    public void addCoin(int value)
    {
        m_items[(int)GameData.Item.Coin] += value;
    }

    public int getSuitLevel(int suitIndex)
    {

            // Suit levels sit in consecutive slots starting at Suit1, so the level of suit 2 is
            // read from Suit1 + 2.
            return (int)m_items[(int)GameData.Item.Suit1 + suitIndex];

    }

    public int getCurSuitLevel()
    {
        return getSuitLevel(CurSuit);
    }

    public void useRiceBall(int number, DateTime now)
    {
        // Asking for more than the stock changes nothing and raises no event.
        if (number <= CurRiceBallNumber)
        {
            // The recharge clock only starts when spending from a full stock (at or above the
            // cap); a partial stock keeps its earlier start time.
            if (CurRiceBallNumber >= GameData.MaxRiceBall)
            {
                RiceBallUseTime = now;
            }
            CurRiceBallNumber -= number;
            // The amount spent is reported to the rice ball achievement before saving.
            AchievementSys.Instance.addValue(AchievementSys.Type.RiceBallUse, number);
            save();
            if (OnRiceBallValueChange != null)
            {
                OnRiceBallValueChange();
            }
        } 
    }

    /// <summary>
    /// This overload has no cap, so it can lift the stock above GameData.MaxRiceBall; zero or
    /// negative amounts are ignored.
    /// </summary>
    public void addRiceBall(int number)
    {
        if (number <= 0)
        {
            return;
        }
        CurRiceBallNumber += number;
        save();
        if (OnRiceBallValueChange != null)
        {
            OnRiceBallValueChange();
        }
    }
    

    /// <summary>
    /// Capped overload. Example with a cap of 5: a stock of 3 plus 4 becomes 5 and the clock is
    /// left alone, while a stock of 1 plus 2 becomes 3 and RiceBallUseTime is set to now.
    /// </summary>
    public void addRiceBall(int number, DateTime now)
    {
        if (number <= 0)
        {
            return;
        }
        if (CurRiceBallNumber + number >= GameData.MaxRiceBall)
        {
            CurRiceBallNumber = GameData.MaxRiceBall;
        }
        else
        {
            CurRiceBallNumber += number;
        }
        CurRiceBallNumber = Mathf.Clamp(CurRiceBallNumber, 0, GameData.MaxRiceBall);
        // A stock that is still partial restarts the recharge clock from now.
        if (CurRiceBallNumber < GameData.MaxRiceBall)
        {
            RiceBallUseTime = now;
        }
        save();
        if (OnRiceBallValueChange != null)
        {
            OnRiceBallValueChange();
        }
    }

    [ContextMenu("load")]
    public void load()
    {
       
        Common.fromString(this, PlayerPrefs.GetString(Key));
        // init stores 1 in this slot, so a zero here means no usable profile was loaded; the
        // profile is then built fresh at the current version.
        if (m_items[(int)GameData.Item.Suit1] == 0)
        {
            init();
            versionInit();
            m_curVersion = Version;
            save();
        }
        else
        {
            // Migration of an existing save: versionInit resets the rice ball stock to the cap and
            // the language to "TW", then oldSuitInit converts version-1 suit levels.
            if (m_curVersion != Version)
            {
                versionInit();
                oldSuitInit();
                m_curVersion = Version;
                save();
            }
        }
    }

    [ContextMenu("save")]
    public void save()
    {
        PlayerPrefs.SetString(Key, Common.toString(this));
    }

	[ContextMenu("test")]
	public void test(){
		Common.sysPrint(Common.toString(this));
	}
    

    [ContextMenu("clear")]
    public void clear()
    {
        // Clears the stored string and the in-memory items, then reapplies the first-suit default;
        // the other properties keep their values.
        PlayerPrefs.SetString(Key, "");
        m_items = new float[GameData.m_maxItem];
        init();
    }

    void init()
    {
        m_items[(int)GameData.Item.Suit1] = 1; //初始套裝VIP等級存為1
        HasTutorial = true;
    }

    void versionInit()
    {
        CurRiceBallNumber = GameData.MaxRiceBall;
        Language = "TW";
        var items = new float[GameData.m_maxItem];
        // Saves written with fewer items gain zeroed slots in the new array.
        Array.Copy(m_items, items, m_items.Length);
        m_items = items;
    }

    void oldSuitInit()
    {
        if(m_curVersion == "1")
        {
            var sum = 0f;
            // Walks six consecutive suit slots from Suit1, multiplies each level by 5 and reports
            // the sum minus 1 as upgrades. Example: levels 1, 2, 0, 0, 0, 0 become 5, 10, 0, 0, 0,
            // 0 and report 14.
            for (int i = (int)GameData.Item.Suit1, l = (int)GameData.Item.Suit1 + 6; i < l; i++)
            {
                m_items[i] *= 5;
                sum += m_items[i];
            }
            sum -= 1;
            AchievementSys.Instance.addValue(AchievementSys.Type.Upgrade, (int)sum);
        }

    }

}
