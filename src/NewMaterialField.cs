/*
 * Displays one material entry: its amount, a warning label shown only when the amount is
 * insufficient, and one icon picked by material type.
 */
using UnityEngine;

public class NewMaterialField : MonoBehaviour {
    public GameObject[] m_icons;
    public UILabel m_amount;
    public UILabel m_enough;

    public void show() {
        this.gameObject.SetActive(true);
    }
    public void hide() {
        this.gameObject.SetActive(false);
    }
    public void setData(int amount, int type, bool enough) {
        m_amount.text = amount.ToString();
        GameData.setUILabelTextFromCSV(m_enough, 0, string.Empty);
        // The warning is hidden when enough is true.
        m_enough.gameObject.SetActive(!enough);

        int index = 0;
        if(type == 0) {
            index = 0;
            Common.setInaciveButThis(m_icons, index.ToString());
        } else {
            // Type 2 gives icon index 1 and type 3 gives 2; type 1 gives 0, the same as type 0.
            index = (type - 2) + 1;
            Common.setInaciveButThis(m_icons, index.ToString());
        }
    }
}
