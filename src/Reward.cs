/*
 * Tallies one run's results. These are score and coins in an item array, the combo and best combo,
 * strikes, bird and giraffe hits, retries, rushes and collected armor pieces. Score gains pass
 * through SuitEffect.Instance bonuses before they are added. One chest is held at a time; opening
 * it enough times draws a weighted random drop, and its type is stored until ChestItem is read. A
 * timed double-coin state counts down in Update, stops while paused, and reports its start and end
 * through OnDoubleStateChanged.
 */
using UnityEngine;
using System;

public class Reward : MonoBehaviour {

    /// <summary>
    /// Raised with true by addDouble, and with false when updateDoubleTimer finds the timer has run
    /// out.
    /// </summary>
    public Action<bool> OnDoubleStateChanged;

    public bool DoubleArmorUpEnable
    {            
        get { return m_doubleArmorUpEnable; }
        set{m_doubleArmorUpEnable = value;}
    }

    public bool DoubleArmorDownEnable
    {
        get { return m_doubleArmorDownEnable; }
        set { m_doubleArmorDownEnable = value; }
    }

    public bool DoubleArmorMiddleEnable
    {
        get { return m_doubleArmorMiddleEnable; }
        set { m_doubleArmorMiddleEnable = value; }
    }

    bool m_doubleEnable;

    bool m_doubleArmorUpEnable;

    bool m_doubleArmorDownEnable;

    bool m_doubleArmorMiddleEnable;

    bool m_pause;

    int m_giraffeNum;

    int m_birdNum;

    int m_chestNum;

    /// <summary>
    /// Opens still needed before the chest yields a drop; addChest sets it from the chest index.
    /// </summary>
    int m_chestLockNum;

    int m_chestLevel;

    /// <summary>
    /// Drop type cast to int, or -1 when no unread drop is waiting.
    /// </summary>
    int m_chestItem;

    public bool HasChest
    {
        get
        {
            return m_chestNum > 0;
        }
    }

    public bool HasChestItem
    {
        get
        {
            return m_chestItem != -1;
        }
    }

    int m_combo;

    int m_strikeCount;

    int m_retryCount;

    int m_doubleCount;

    int m_moneyCount;

    int m_rushCount;

    int m_maxCombo;

    float m_doubleTimer;

    /// <summary>
    /// Sized by GameData.Item.Max and indexed by GameData.Item; exposed as a whole through Items.
    /// </summary>
    float[] m_items = new float[(int)GameData.Item.Max];

    public int Combo
    {
        get { return m_combo; }
    }

    public int ChestNum
    {
        get { return m_chestNum; }
    }

    /// <summary>
    /// Reading consumes the drop: the value is returned once and the field resets to -1, so check
    /// HasChestItem first and read only once.
    /// </summary>
    public int ChestItem
    {
        get
        {
            var temp = m_chestItem;
            m_chestItem = -1;
            return temp;
        }
    }

    public int ChestLevel
    {
        get{ return m_chestLevel;}
    }

    public int StrikeCount
    {
        get { return m_strikeCount; }
        set { m_strikeCount = value; }
    }

    public int BirdNum
    {
        get { return m_birdNum; }
        set { m_birdNum = value; }
    }

    public int RetryCount
    {
        get { return m_retryCount; }
        set { m_retryCount = value; }
    }

    public int RushCount
    {
        get { return m_rushCount; }
        set { m_rushCount = value; }
    }

    public int DoubleCount
    {
        get { return m_doubleCount; }
        set { m_doubleCount = value; }
    }

    public int MoneyCount
    {
        get { return m_moneyCount; }
        set { m_moneyCount = value; }
    }

    public int MaxCombo
    {
        get { return m_maxCombo; }
        set { m_maxCombo = value; }
    }

    public float Coin
    {
        get { return m_items[(int)GameData.Item.Coin]; }
    }

    public float Score
    {
        get { return m_items[(int)GameData.Item.Score]; }
    }

    public float[] Items
    {
        get{return m_items;}
    }
	
	void Start () {
        // Marks that no chest drop is waiting.
        m_chestItem = -1;
	    
	}
	
	
	void Update () {
        // While paused, the double timer stops counting.
        if (m_pause)
        {
            return;
        }
        updateDoubleTimer();
	}


    public void addJewel()
    {

    }

    public void addScore(float score)
    {
        m_items[(int)GameData.Item.Score] += score;
    }

    /// <summary>
    /// Only combos above 1 score. Example: if ComboBaseScore were 10 and ComboAddScore were 5, the
    /// third hit of a chain would score 10 + 3 * 5 = 25 before suit bonuses.
    /// </summary>
    public int addCombo(int combo = 1)
    {
        m_combo += combo;
        if (m_maxCombo < m_combo)
        {
            m_maxCombo = m_combo;
        }
        int score = 0;
        if (m_combo > 1)
        {
            score = GameData.ComboBaseScore + m_combo * GameData.ComboAddScore;
            var suitEffect = SuitEffect.Instance;
            // The suit's combo bonus is applied first, then the overall score multiplier, whose
            // result is rounded.
            score = suitEffect.comboBouns(score);
            score = Mathf.RoundToInt(score * suitEffect.allScoreBouns());
            addScore(score);
        }
        // Returns the points added, or 0 for the first hit of a chain.
        return score;
    }

    public void clearCombo()
    {
        // Only chains longer than one hit are reported to the combo achievement.
        if (m_combo > 1)
        {
            AchievementSys.Instance.addValue(AchievementSys.Type.Combo, m_combo);
        }
        m_combo = 0;
    }
    
    /// <summary>
    /// Zeroing the timer ends any double-coin period on the next unpaused Update; the retry is
    /// counted as well.
    /// </summary>
    public void continuePress()
    {
        m_doubleTimer = 0;
        m_retryCount++;
    }

    public void addDouble(int chestLevel)
    {
        // chestLevel is 1-based, so level 1 reads DoubleTimeMax[0]. A new double restarts the
        // timer at full length instead of extending it.
        m_doubleTimer = GameData.DoubleTimeMax[chestLevel-1];
        m_doubleCount++;
        m_doubleEnable = true;
        if (OnDoubleStateChanged != null)
        {
            OnDoubleStateChanged(true);
        }
    }

    public void addDoubleArmorUp()
    {
        m_doubleArmorUpEnable = true;
    }

    public void addDoubleArmorMiddle()
    {
        m_doubleArmorMiddleEnable = true;
    }

    public void addDoubleArmorDown()
    {
        m_doubleArmorDownEnable = true;
    }

    public void addGold()
    {
        // While double is active, each gold pickup adds GoldCoin twice.
        m_items[(int)GameData.Item.Coin] += GameData.GoldCoin;
        if (m_doubleEnable)
        {
            m_items[(int)GameData.Item.Coin] += GameData.GoldCoin;
        }
    }

    public void addRush()
    {
        m_rushCount++;
    }

    public void addChest(int index)
    {
        // Only one chest is held at a time; further chests are ignored until the current one is
        // opened.
        if (m_chestNum > 0)
        {
            return;
        }

        // The chest index serves both as the number of opens needed and as the chest level.
        m_chestLockNum = index;
        m_chestNum++;
        m_chestLevel = index;
    }

    public void addChestMoneyPackage()
    {
        m_moneyCount++;
    }

    public int openChest()
    {
        // Each call uses up one lock, and -1 means the chest is still locked. Example: a chest
        // added with index 2 returns -1 on the first open and a drop index on the second.
        m_chestLockNum--;
        if (m_chestLockNum <= 0)
        {
            m_chestNum = 0;

            // Cloning leaves the shared weight table in GameData unchanged.
            var temp = GameData.ChestDropItem.Clone() as float[];
            // Each active double effect has its weight zeroed, so an already active bonus is not
            // drawn again.
            if (m_doubleEnable)
            {
                temp[1] = 0;
            }
            if (m_doubleArmorUpEnable)
            {
                temp[3] = 0;
            }
            if (m_doubleArmorMiddleEnable)
            {
                temp[4] = 0;
            }
            if (m_doubleArmorDownEnable)
            {
                temp[5] = 0;
            }

            // The weight positions match the drop types in the chain below.
            var index = Common.randomGroup(temp);

            if (index == 0)
            {
                m_chestItem = (int)DropItem.DropItemType.Rush;
            }
            else if (index == 1)
            {
                m_chestItem = (int)DropItem.DropItemType.DoubleMoney;
            }
            else if (index == 2)
            {
                m_chestItem = (int)DropItem.DropItemType.MoneyPackage;
            }
            else if (index == 3)
            {
                m_chestItem = (int)DropItem.DropItemType.DoubleArmorUp;
            }
            else if (index == 4)
            {
                m_chestItem = (int)DropItem.DropItemType.DoubleArmorMiddle;
            }
            else if (index == 5)
            {
                m_chestItem = (int)DropItem.DropItemType.DoubleArmorDown;
            }
            else
            {
                Debug.LogError("Item out of range : " + index);
            }
            // Returns the drawn index; the drop type itself is read later through ChestItem.
            return index;
        }
        return -1;
        
    }

    /// <summary>
    /// Excellent hits on giraffes and ordinary birds count as strikes; gold birds count as birds
    /// but never add a strike. Any other type starts from a score of 0.
    /// </summary>
    public float hitEnemy(bool excellent, EnemyManager.EnemyType type)
    {
        float score = 0;
        if (type == EnemyManager.EnemyType.Giraffe)
        {
            m_giraffeNum++;
            if (excellent)
            {
                score = GameData.GiraffeScore_Strike;
                m_strikeCount++;
            }
            else
            {
                score = GameData.GiraffeScore_Hit;
            }
        }
        else if (type == EnemyManager.EnemyType.Bird)
        {
            m_birdNum++;
            if (excellent)
            {
                score = GameData.BirdScore_Strike;
                m_strikeCount++;
            }
            else
            {
                score = GameData.BirdScore_Hit;
            }
        }
        else if (type == EnemyManager.EnemyType.GoldBird)
        {
            m_birdNum++;
            if (excellent)
            {
                score = GameData.GoldBirdScore_Strike;
            }
            else
            {
                score = GameData.GoldBirdScore_Hit;
            }
        }

        var suitEffect = SuitEffect.Instance;
        score = suitEffect.hitEnemyBouns(type, excellent, score);
        // Rounding happens after the global multiplier, so the score added and returned is a whole
        // number.
        score = Mathf.RoundToInt(score * suitEffect.allScoreBouns());
        addScore(score);
        return score;
    }

    public void hitArmor()
    {
    }

    public void getArmor(GameObject armorGO)
    {
        Armor armor = armorGO.GetComponent<Armor>();
        int suitIndex = armor.CurSpriteIndex;
        int itemIndex = armor.m_armorType;
        // Armor counts are stored three per suit from Scene1_head. Example: suit 2, piece 1 lands
        // at Scene1_head + 7.
        m_items[(int)GameData.Item.Scene1_head + 3 * suitIndex + itemIndex]++;
    }

    public void sceneChanged()
    {
        // Adds the suit's flat new-scene bonus, which is 0 unless the suit index is 1.
        addScore(SuitEffect.Instance.newSceneBouns());
    }

    public void pause()
    {
        m_pause = true;
    }

    public void resume()
    {
        m_pause = false;
    }

    void updateDoubleTimer()
    {
        // Counts down by frame time. Once the timer is at or below zero, the next frame turns
        // double off and notifies listeners once.
        if (m_doubleTimer > 0)
        {
            m_doubleTimer -= Time.deltaTime;
        }
        else if(m_doubleEnable)
        {
            m_doubleEnable = false;
            if (OnDoubleStateChanged != null)
            {
                OnDoubleStateChanged(false);
            }
        }
    }
}
