using System.Collections.Generic;
using UnityEngine;
public class InventoryButton
{
    public Texture texture { get; private set; }
    public Material material { get; set; }

    public MultiGroup multiGroup { get; private set; }

    public Group defaultGroup { get { return multiGroup.defaultGroup; } }

    public List<Group> groups { get { return multiGroup.groups; } }
    public int multiCount { get { return multiGroup.groups.Count; } }

    public UnityEngine.Rect TrueScreenRect { get; set; }

    private Rect m_Rect;
    private Vector2 m_Size;

    public bool isSingle { get { return multiGroup.single; } }
    public bool isBag { get; private set; }
    public bool invalidate { get { return m_Invalidate; } set { m_Invalidate = value; } }
    public bool renderItem { get; set; }

    public bool CanBeDragged { get; set; }

    private bool m_Invalidate;

    public InventoryButton(Group group, Vector2 size, bool defaultView, bool bag, bool orthoProjection = false, bool disableCrossSection = true, Shader customShader = null)
    {
        m_Size = size;
        multiGroup = new MultiGroup();
        isBag = bag;
        material = null;
        invalidate = true;
        renderItem = false;
        CanBeDragged = false;
        AddItem(group);

        RenderIcon(defaultView, orthoProjection, disableCrossSection, customShader);
    }

    public void RenderIcon(bool defaultView, bool orthoProjection = false, bool disableCrossSection = true, Shader customShader = null)
    {
        if (defaultGroup.single && defaultGroup.basePart.ThumbnailOverride != null)
        {
            texture = defaultGroup.basePart.ThumbnailOverride;
            return;
        }

        RenderTexture RT = (texture as RenderTexture);

        if (RT != null && RT.IsCreated())
            RT.Release();

        RT = new RenderTexture((int)m_Size.x, (int)m_Size.y, 24);
#if UNITY_EDITOR
        RT.name = "InventoryButton: " + defaultGroup.name;
#else
		RT.name = "InventoryButton";
#endif

        texture = RT;

        bool isXRayActive = false;
        if (disableCrossSection && Game.Instance.Model.CrossSectionMgr)
        {
            isXRayActive = Game.Instance.Model.CrossSectionMgr.isShown;
            Game.Instance.Model.CrossSectionMgr.ShowCrossSection(false);
        }

        GameCamera.Instance.RenderToTexture(RT, defaultGroup, defaultView, orthoProjection, customShader);

        if (disableCrossSection && Game.Instance.Model.CrossSectionMgr)
            Game.Instance.Model.CrossSectionMgr.ShowCrossSection(isXRayActive);
    }

    public bool AddItem(Group group)
    {
        return multiGroup.AddItem(group);
    }

    public bool RemoveItem(Group group)
    {
        return multiGroup.RemoveItem(group);
    }

    public void SortItems()
    {
        multiGroup.Sort();
    }

    public void Destroy()
    {
        if (texture is RenderTexture)
            (texture as RenderTexture).Release();

        texture = null;

        multiGroup.Clear();
    }
}
