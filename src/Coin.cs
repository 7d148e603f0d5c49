/*
 * setDoubleModelEnable shows either the double model or the normal coin model, never both at once.
 */
using UnityEngine;

public class Coin : MonoBehaviour
{
    public GameObject m_coinModel;
    public GameObject m_doubleModel;
    public void setDoubleModelEnable(bool enable)
    {
        m_doubleModel.SetActive(enable);
        m_coinModel.SetActive(!enable);
    }
}
