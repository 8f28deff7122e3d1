/*
 * Scene component describing one paint option, with inspector-set id, material, colour, preview
 * texture, price and localized name ID, plus a category found from its transform ancestors. On
 * Awake it resolves the category and then registers with the paint shop's manager if a shop
 * instance exists, and OnDestroy unregisters it the same way. MakeThinner turns an instance into a
 * transparent white entry that sits in a newly built recent-items category.
 */
using UnityEngine;

public class Paint : MonoBehaviour
{
    [SerializeField]
    private string m_Id;
    [SerializeField]
    private Material m_Material;
    [SerializeField]
    private Color m_Color;
    [SerializeField]
    private Texture m_Texture;
    [SerializeField]
    private float m_Price;
    [SerializeField]
    [LocalizedTextID]
    private int m_NameTextID;

    private Category m_Category;

    public string id
    {
        get
        {
            return m_Id;
        }
    }

    public Category category
    {
        get
        {
            return m_Category;
        }
    }

    public Material material
    {
        get
        {
            return m_Material;
        }
    }

    public Color color
    {
        get
        {
            return m_Color;
        }
    }

    public float price
    {
        get
        {
            return m_Price;
        }
    }

    public int nameTextId
    {
        get
        {
            return m_NameTextID;
        }
    }

    public Texture scrollerTexture
    {
        get
        {
            return m_Texture;
        }
    }

    void Awake()
    {
        // The category is resolved before registering, because the manager sorts its list by
        // category as soon as a paint is added.
        DeduceCategory();

        if ( PaintShop.Instance != null )
        {
            PaintShop.Instance.paintManager.RegisterPaint( this );
        }
    }

    void OnDestroy()
    {
        if ( PaintShop.Instance != null )
        {
            PaintShop.Instance.paintManager.UnregisterPaint( this );
        }
    }

    void DeduceCategory()
    {
        // Walks up the ancestors and stops at the nearest one carrying a Category, and stays null
        // if none has one, for example a paint at the scene root.
        m_Category = null;

        for ( Transform parent = transform.parent; parent != null && m_Category == null; parent = parent.parent )
        {
            m_Category = parent.GetComponent<Category>();
        }
    }

    public void MakeThinner()
    {
        name = "Thinner";
        // White with zero alpha, so the entry carries no visible tint of its own.
        m_Color = new Color( 1, 1, 1, 0 );
        m_Id = "-";
        m_NameTextID = 1899; // Thinner
        m_Category = CreateRecentCategory();
    }

    public static Category CreateRecentCategory()
    {
        // Each call creates a new GameObject, and the path must exist, because the result of Find
        // has its transform read without a check.
        GameObject go = new GameObject( "Recent", typeof( Category ) );
        go.transform.parent = GameObject.Find( "/Game/PaintShop_PaintInstances" ).transform;
        Category category = go.GetComponent<Category>();
        category.NameId = 1901; // Recently Used
        category.OrderOverride = -999;
        return category;
    }
}
