using UnityEngine;

/// <summary>
/// Relays a 2D trigger as OnContact(this), with the other object and its collider, only while
/// enabled. TypeID is a tag that the owner sets and reads back.
/// </summary>
public class CollisionBehaviour : MonoBehaviour
{
    public System.Action<CollisionBehaviour> OnContact;

    public GameObject OtherObj
    {
        get;
        set;
    }

    public Collider2D OtherCollider2D
    {
        get;
        set;
    }

    public int TypeID
    {
        get;
        set;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (!enabled)
        {
            return;
        }
        OtherObj = other.gameObject;
        OtherCollider2D = other;
        if (OnContact != null)
        {
            OnContact(this);
        }
    }
}
