/*
 * Keeps an item's id and count, saves itself as JSON under a per-id key whenever the count is set,
 * and fetches the item's config data by id on first use.
 */
using UnityEngine;

public class ItemEntity
{
    [SerializeField]
    private int     m_Id;

    [SerializeField]
    private int     m_Count;

    private ItemData  m_Item;

    public ItemEntity()
    {}
    
    public ItemEntity(int id,ItemData item)
    {
        m_Id = id;
        // Goes through the setter, so the zero count is saved at once.
        this.Count = 0;
    }

    public ItemEntity(ItemEntity other)
    {
        m_Id        = other.id;
    }

    public int id
    {
        get { return m_Id; }
    }

    public int Count
    {
        get { return m_Count; }

        set {
            m_Count = value;
            DataManager.SetKey(ItemManager.itemPrev + m_Id, this.ToJson());
        }
    }

    public ItemData Item
    {
        get 
        { 
            // The lookup is cached after first use, and m_Item lacks SerializeField, so the saved
            // JSON holds only the id and count.
            if(m_Item == null)
            {
                m_Item = GameManager.Instance.config.GetItemData(m_Id);
            }
            return m_Item; 
        }
    }

    public virtual int Price
    {
        get { return 0; }
    }

    public virtual string ToJson()
    {
        return JsonUtility.ToJson(this);
    }
}
