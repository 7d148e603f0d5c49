using UnityEngine;

/// <summary>
/// An armour piece: m_armorType 0 head, 1 body, 2 leg; CurSpriteIndex is the scene variant 0 to 4
/// shown by changeSprite.
/// </summary>
public class Armor : MonoBehaviour
{
    public int m_armorType;
    public Sprite[] m_sprites;

    public int CurSpriteIndex
    {
        get;
        private set;
    }

    public void changeSprite(int index)
    {
        CurSpriteIndex = index;
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        if (sr != null && m_sprites != null && index < m_sprites.Length)
        {
            sr.sprite = m_sprites[index];
        }
    }

    /// <summary>
    /// Back to the worn state, upright.
    /// </summary>
    public void reset()
    {
        transform.localEulerAngles = Vector3.zero;
        DropItem di = GetComponent<DropItem>();
        if (di != null)
        {
            di.armorReset();
        }
    }
}
