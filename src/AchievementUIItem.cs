/*
 * Fills one achievement row from AchievementSys for a given index: its name, current value, level
 * labels, progress bar and reward. init stores the index and calls setHasLevelUp first. The level
 * branch after it can hide the bar, the next-level label and the reward amount, so that branch
 * runs last.
 */
using UnityEngine;

public class AchievementUIItem : MonoBehaviour
{
    public int Index { get; set; }
    public UILabel m_name;
    public UILabel m_value;
    public UILabel m_preLv;
    public UILabel m_postLv;
    public UILabel m_rewardAmount;
    public UILabel m_levelDetail;
    public UILabel m_getAchiItemText;
    public UISlider m_bar;
    public UISprite m_iconBoradSprite;
    public GameObject m_rewardIconRootGO;
    public GameObject m_maxLvIconGO;

    public void setHasLevelUp(bool value)
    {
        // A true value hides every progress widget and shows only the claim text; false does the
        // reverse.
        m_name.gameObject.SetActive(!value);
        m_value.gameObject.SetActive(!value);
        m_preLv.gameObject.SetActive(!value);
        m_postLv.gameObject.SetActive(!value);
        m_levelDetail.gameObject.SetActive(!value);
        m_bar.gameObject.SetActive(!value);
        m_getAchiItemText.gameObject.SetActive(value);
    }

    public void init(int index)
    {
        Index = index;
        //name
        AchievementSys AS = AchievementSys.Instance;

        m_name.text = AS.getName(index);

        //value
        int value = AS.getValue(index);
        m_value.text = value.ToString();

        //getAchiItemText
        GameData.setUILabelTextFromCSV(m_getAchiItemText, 0, string.Empty);

        //setHasLevelUp
        setHasLevelUp(AS.hasLevelUp(index));

        //level
        int level = AS.getLevel(index);
        // At the maximum level there is no next threshold, so the bar, the next-level label and
        // the reward amount are hidden.
        if (level == AS.LvMax)
        {
            m_preLv.text = "LvMax" + level.ToString();
            m_levelDetail.text = "Max";
            m_maxLvIconGO.SetActive(true);
            m_bar.gameObject.SetActive(false);
            m_postLv.gameObject.SetActive(false);
            m_rewardAmount.gameObject.SetActive(false);
            m_iconBoradSprite.enabled = false;
        }
        else
        {
            m_maxLvIconGO.SetActive(false);
            m_iconBoradSprite.enabled = true;
            // The bar measures progress between two thresholds. At level 0 the lower threshold is
            // 0. For example, at level 2 with thresholds 100 and 250 and a value of 160, the
            // detail reads "60/150" and the bar is 0.4.
            int preRequire = (level == 0) ? 0 : AS.getLevelRequire(index, level - 1);
            int postRequire = AS.getLevelRequire(index, level);
            m_preLv.text = "Lv" + level.ToString();
            m_postLv.text = "Lv" + (level + 1).ToString();
            m_levelDetail.text = (value - preRequire).ToString() + "/" + (postRequire - preRequire).ToString();
            m_bar.value = (float)(value - preRequire) / (postRequire - preRequire);
            int achievementType = AS.getRewardType(index);
            // The reward type, turned into a string, picks which child of m_rewardIconRootGO this
            // call works with.
            Common.setChildInaciveButThis(m_rewardIconRootGO, achievementType.ToString());
            m_rewardAmount.text = AS.getRewardAmount(index).ToString();
        }
    }
}
