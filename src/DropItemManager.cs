/*
 * A singleton that spawns pickups and armour from prefabs through a ReuseManager pool, launches
 * them with random velocities, and keeps live items in m_list so pause and the double-money toggle
 * can reach them. Pickups and chests share addItem. Armour is taken worn from addArmor, becomes a
 * falling item through detachArmor or armorImpact, and goes back to the pool through deleteItem.
 * m_velocityTemp is shared scratch space: generateVelocity or generateImpact write it, and the
 * caller copies it into the item straight away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


public class DropItemManager : MonoSingleton<DropItemManager>
{
    public DropItem m_coinPrefab;
    public DropItem m_wingPrefab;
    public DropItem m_doublePrefab;
    public DropItem m_jewelPrefab;
    public DropItem m_chest1Prefab;
    public DropItem m_chest2Prefab;
    public DropItem m_chest3Prefab;
    public DropItem m_armorHeadPrefab;
    public DropItem m_armorBodyPrefab;
    public DropItem m_armorLegPrefab;
    private bool m_doubleEnable = false;
    private Vector3 m_velocityTemp = Vector3.zero;
    private ReuseManager m_reuseMgr = new ReuseManager();
    private List<DropItem> m_list = new List<DropItem>();

    /// <summary>
    /// Order matters here. reset turns the collider off and clears OnContact, so enableCollistion
    /// and the += must come after it. Setting GroundY to the coin ground is a default that the
    /// chest methods override.
    /// </summary>
    private DropItem addItem(DropItem item, Vector3 pos, Action<CollisionBehaviour> OnContact, bool strong)
    {
        GameObject go = m_reuseMgr.get(item.gameObject) as GameObject;
        go.SetActive(true);
        DropItem di = go.GetComponent<DropItem>();
        di.reset(pos);
        di.enableCollistion(1.0f);
        di.GroundY = GameData.DropCoinGround;
        generateVelocity(strong);
        di.Velocity = m_velocityTemp;
        di.m_dropItemMgr = this;
        di.m_collision.OnContact += OnContact;
        m_list.Add(di);
        return di;
    }
    private void generateVelocity(bool strong)
    {
        // A strong drop doubles the lower x bound and multiplies the upper one by 1.5, and both
        // get the stage speed added. For example, with MinDropForce.x 1, MaxDropForce.x 2 and
        // stage speed 3, x falls in 4..5 normally and 5..6 when strong.
        if (strong)
        {
            m_velocityTemp.x = UnityEngine.Random.Range(GameData.MinDropForce.x * 2.0f, GameData.MaxDropForce.x * 1.5f) + GameData.getStageRealSpeed();
        }
        else
        {
            m_velocityTemp.x = UnityEngine.Random.Range(GameData.MinDropForce.x, GameData.MaxDropForce.x) + GameData.getStageRealSpeed();
        }
        m_velocityTemp.y = UnityEngine.Random.Range(GameData.MinDropForce.y, GameData.MaxDropForce.y);
    }
    private void generateImpact()
    {
        m_velocityTemp.x = UnityEngine.Random.Range(GameData.MinDropImpact.x, GameData.MaxDropImpact.x) + GameData.getStageRealSpeed();
        m_velocityTemp.y = UnityEngine.Random.Range(GameData.MinDropImpact.y, GameData.MaxDropImpact.y);
    }
    void OnDestroy()
    {
        Destroy(m_Instance);
    }
    /// <summary>
    /// Stores the flag so coins spawned later pick it up, and updates every coin already live.
    /// </summary>
    public void setDoubleEanble(bool enable)
    {
        m_doubleEnable = enable;
        for (int i = 0, iMax = m_list.Count; i < iMax; i++)
        {
            DropItem di = m_list[i];
            if (di.m_coin != null)
            {
                di.m_coin.setDoubleModelEnable(enable);
            }
        }
    }
    public void pause(bool enable)
    {
        for (int i = 0, iMax = m_list.Count; i < iMax; i++)
        {
            m_list[i].pause(enable);
        }
    }
    /// <summary>
    /// Any type other than BodyArmor or LegArmor falls back to the head prefab. The sprite is set
    /// before activation, and the item isn't added to m_list until it falls, so pause skips worn
    /// armour.
    /// </summary>
    public GameObject addArmor(DropItem.DropItemType armorType, int spriteIndex = 0)
    {
        DropItem itemTemp = m_armorHeadPrefab;
        switch (armorType)
        {
            case DropItem.DropItemType.BodyArmor:
                itemTemp = m_armorBodyPrefab;
                break;
            case DropItem.DropItemType.LegArmor:
                itemTemp = m_armorLegPrefab;
                break;
        }
        GameObject go = m_reuseMgr.get(itemTemp.gameObject) as GameObject;
        Armor ar = go.GetComponent<Armor>();
        ar.changeSprite(spriteIndex);
        go.SetActive(true);
        ar.reset();
        return go;
    }
    /// <summary>
    /// Removing an item that isn't in m_list, such as worn armour, just does nothing, so
    /// removeArmor can use this as well.
    /// </summary>
    public void deleteItem(GameObject go)
    {
        go.SetActive(false);
        m_reuseMgr.back(go);
        m_list.Remove(go.GetComponent<DropItem>());
    }

    /// <summary>
    /// Every coin starts at the same position; only their random velocities spread them. A num of
    /// zero or less spawns nothing.
    /// </summary>
    public void addCoin(int num, Vector3 pos, Action<CollisionBehaviour> OnContact, bool strong = false)
    {
        DropItem di = null;
        for (int i = 0; i < num; i++)
        {
            di = addItem(m_coinPrefab, pos, OnContact, strong);
            di.m_coin.setDoubleModelEnable(m_doubleEnable);
        }
    }
    /// <summary>
    /// Spawns one coin per frame. The position is read again each step, so the coins follow a
    /// moving transform. The caller must run this through StartCoroutine.
    /// </summary>
    public IEnumerator addCoinCoroutine(int coinNum, Transform trans, Action<CollisionBehaviour> OnContact)
    {
        int curCoin = 0;
        Vector3 pos = trans.position;
        while (curCoin < coinNum)
        {
            curCoin++;
            pos = trans.position;
            pos.y += GameData.Suit05CoinHight;
            DropItem di = addItem(m_coinPrefab, pos, OnContact, false);
            di.m_coin.setDoubleModelEnable(m_doubleEnable);
            yield return new WaitForEndOfFrame();
        }
    }
    public void detachArmor(GameObject armorObj, Action<CollisionBehaviour> OnContact)
    {
        // The parent is cleared first so the position used below is in world space and stays fixed
        // while the enemy moves on.
        armorObj.transform.parent = null;
        DropItem di = armorObj.GetComponent<DropItem>();
        Armor ar = armorObj.GetComponent<Armor>();
        di.reset(armorObj.transform.position);
        di.enabled = true;
        di.enableCollistion(1.0f);

        int spriteIndex = ar.CurSpriteIndex;
        int armorType = ar.m_armorType;
        // Flattens sprite and armour type into a row of the GameData tables: for example,
        // spriteIndex 1 and armorType 2 give row 5. Column 1 of ArmorGroundPos is used as the
        // ground height.
        int index = 3 * spriteIndex + armorType;

        di.GroundY = GameData.ArmorGroundPos[index, 1];
        di.GroundAngle = GameData.ArmorGroundAngle[index];
        di.m_rotation.m_rotateCenter = new Vector3(GameData.ArmorRotateCenter[index, 0], GameData.ArmorRotateCenter[index, 1]);

        generateVelocity(false);
        di.Velocity = m_velocityTemp;
        di.detachArmor();
        di.m_collision.OnContact += OnContact;
        di.m_dropItemMgr = this;
        m_list.Add(di);
        di.setSpriteLayer(3);
    }
    public void armorImpact(GameObject armorObj, Vector3 initVelocity, float destroyTime)
    {
        // Unlike detachArmor, this doesn't call reset or set GroundY. The collider, OnContact,
        // ground height and on-ground flag left from earlier use all still apply. destroyLater
        // then returns the piece to the pool after destroyTime.
        armorObj.transform.parent = null;
        DropItem di = armorObj.GetComponent<DropItem>();
        di.enabled = true;
        generateImpact();
        di.Velocity = m_velocityTemp;
        di.armorImpact();
        di.m_dropItemMgr = this;
        m_list.Add(di);
        di.destroyLater(destroyTime);
    }
    public void addWing(Vector3 pos, Action<CollisionBehaviour> OnContact)
    {
        addItem(m_wingPrefab, pos, OnContact, false);
    }
    public void addDouble(Vector3 pos, Action<CollisionBehaviour> OnContact)
    {
        addItem(m_doublePrefab, pos, OnContact, false);
    }
    public void addJewel(Vector3 pos, Action<CollisionBehaviour> OnContact)
    {
        addItem(m_jewelPrefab, pos, OnContact, false);
    }
    public void addChest1(Vector3 pos, Action<CollisionBehaviour> OnContact, bool strong)
    {
        // The chest ground is set after addItem, replacing the coin ground that addItem set.
        DropItem di = addItem(m_chest1Prefab, pos, OnContact, strong);
        di.m_collision.TypeID = (int)DropItem.DropItemType.Chest1;
        di.GroundY = GameData.DropChestGround;
    }
    public void addChest2(Vector3 pos, Action<CollisionBehaviour> OnContact)
    {
        DropItem di = addItem(m_chest2Prefab, pos, OnContact, false);
        di.m_collision.TypeID = (int)DropItem.DropItemType.Chest2;
        di.GroundY = GameData.DropChestGround;
    }
    public void addChest3(Vector3 pos, Action<CollisionBehaviour> OnContact)
    {
        DropItem di = addItem(m_chest3Prefab, pos, OnContact, false);
        di.m_collision.TypeID = (int)DropItem.DropItemType.Chest3;
        di.GroundY = GameData.DropChestGround;
    }
}
