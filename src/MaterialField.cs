/*
 * Displays a material cost: amount, a type icon chosen and rotated by type, and an icon shown when
 * the amount falls short.
 */
using UnityEngine;

public class MaterialField : MonoBehaviour {

	public UINumber m_amount;
	public SpriteEffect m_typeIcon;

	public GameObject m_enoughIcon;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void show()
	{
		gameObject.SetActive(true);
	}

	public void hide()
	{
		gameObject.SetActive(false);
	}

	public void setData(int amount, int type, bool enough)
	{
		m_amount.SetNumber(amount, false);
		m_enoughIcon.SetActive(!enough);

		if (type == 0) {
			m_typeIcon.changeSprite(15);
		} else {
			// Other types shift down by two, e.g. type 3 uses sprite 1 and angle
			// ArmorGroundAngle[1]; type 0 keeps the icon's current rotation.
			int k = type-2;
			m_typeIcon.changeSprite(k);

			m_typeIcon.transform.localEulerAngles = new Vector3(0f,0f,GameData.ArmorGroundAngle[k]);
		}
	}
}
