using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Achievements. Each one counts one Type of event; it has LvMax levels, each passed when the
/// counter reaches that level's cumulative requirement, and the reward of a passed level is
/// claimed with applyReward, which moves it to the next level. The definitions are the text table
/// "achievement"; the progress is kept in PlayerPrefs, so a restart keeps it.
/// </summary>
public class AchievementSys
{
    public enum Type
    {
        Hit,
        Strike,
        Bird,
        Giraffe,
        Chest,
        Combo,
        Distance,
        Upgrade,
        RiceBallUse,
        VideoClick,
    }

    /// <summary>
    /// Reward type 1 is rice balls; any other is the PlayerData item slot it adds to (0 coins,
    /// 2 to 16 materials).
    /// </summary>
    private const int RiceBallReward = 1;

    private const string DataPath = "achievement";
    private const string SaveKey = "Achievement";

    private class Item
    {
        public Type type;
        public int rewardType;
        public int[] require;
        public int[] amount;
        public int value;
        public int level;
        public string name = string.Empty;
    }

    private static AchievementSys m_instance;

    private List<Item> m_items = new List<Item>();

    public static AchievementSys Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new AchievementSys();
            }
            return m_instance;
        }
    }

    public int Number
    {
        get { return m_items.Count; }
    }

    public int LvMax
    {
        get;
        private set;
    }

    /// <summary>
    /// Rows: "LvMax,n", then "Achi_i,Type,rewardType,require_1..require_n,amount_1..amount_n" for
    /// i = 0, 1, ... The saved text is "value,level" per achievement, separated by ';'.
    /// </summary>
    public void init()
    {
        m_items.Clear();
        CSVLoader csv = new CSVLoader();
        csv.setAllStr((Resources.Load(DataPath) as TextAsset).text);
        csv.searchKey("LvMax");
        LvMax = csv.getInt();
        for (int i = 0; csv.searchKey("Achi_" + i); i++)
        {
            Item item = new Item();
            item.type = (Type)System.Enum.Parse(typeof(Type), csv.getString());
            item.rewardType = csv.getInt();
            item.require = new int[LvMax];
            item.amount = new int[LvMax];
            for (int lv = 0; lv < LvMax; lv++)
            {
                item.require[lv] = csv.getInt();
            }
            for (int lv = 0; lv < LvMax; lv++)
            {
                item.amount[lv] = csv.getInt();
            }
            m_items.Add(item);
        }

        string[] saved = PlayerPrefs.GetString(SaveKey, string.Empty).Split(';');
        for (int i = 0; i < saved.Length && i < m_items.Count; i++)
        {
            string[] pair = saved[i].Split(',');
            if (pair.Length == 2)
            {
                int.TryParse(pair[0], out m_items[i].value);
                int.TryParse(pair[1], out m_items[i].level);
            }
        }
    }

    private void save()
    {
        string[] saved = new string[m_items.Count];
        for (int i = 0; i < m_items.Count; i++)
        {
            saved[i] = m_items[i].value + "," + m_items[i].level;
        }
        PlayerPrefs.SetString(SaveKey, string.Join(";", saved));
    }

    /// <summary>
    /// Names are the text keys "Achievement_i" of the current language.
    /// </summary>
    public void loadItemName()
    {
        for (int i = 0; i < m_items.Count; i++)
        {
            string key = "Achievement_" + i;
            m_items[i].name = GameData.m_allTextCSV.searchKey(key) ? GameData.m_allTextCSV.getString(0) : key;
        }
    }

    public void addValue(Type type, int value)
    {
        foreach (Item item in m_items)
        {
            if (item.type == type)
            {
                item.value += value;
            }
        }
        save();
    }

    public int getValue(int index)
    {
        return m_items[index].value;
    }

    public string getName(int index)
    {
        return m_items[index].name;
    }

    public int getLevel(int index)
    {
        return m_items[index].level;
    }

    public int getLevelRequire(int index, int level)
    {
        return m_items[index].require[level];
    }

    public bool hasLevelUp(int index)
    {
        Item item = m_items[index];
        return item.level < LvMax && item.value >= item.require[item.level];
    }

    public bool hasAnyLevelUp()
    {
        for (int i = 0; i < m_items.Count; i++)
        {
            if (hasLevelUp(i))
            {
                return true;
            }
        }
        return false;
    }

    public int getLvMaxCount()
    {
        int count = 0;
        foreach (Item item in m_items)
        {
            if (item.level == LvMax)
            {
                count++;
            }
        }
        return count;
    }

    public int getRewardType(int index)
    {
        return m_items[index].rewardType;
    }

    /// <summary>
    /// The reward of the level to claim next; at LvMax, that of the last level.
    /// </summary>
    public int getRewardAmount(int index)
    {
        Item item = m_items[index];
        return item.amount[Mathf.Clamp(item.level, 0, LvMax - 1)];
    }

    /// <summary>
    /// Credits the pending level's reward to PlayerData and moves to the next level; does nothing
    /// when no level is due.
    /// </summary>
    public void applyReward(int index)
    {
        if (!hasLevelUp(index))
        {
            return;
        }
        Item item = m_items[index];
        PlayerData pd = PlayerData.Instance;
        int amount = getRewardAmount(index);
        if (item.rewardType == RiceBallReward)
        {
            pd.addRiceBall(amount);
        }
        else
        {
            pd.addItem(item.rewardType, amount);
        }
        item.level++;
        save();
        pd.save();
    }
}
