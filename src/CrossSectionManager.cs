/*
 * Collects the CrossSection components found under this object when it wakes and keeps at most one
 * of them active while cross sections are shown. Each frame, while shown, it picks the available
 * section that best faces the camera, swaps activation and raises the model's CrossSectionChanged
 * event whenever the choice changes. ShowCrossSection turns the display on or off, and the model's
 * work group events turn it off. Hide materials and object injections are gathered from or passed
 * on to every section.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrossSectionManager : MonoBehaviour
{
    public bool isShown { get; private set; }
    public bool hasCrossSections { get { return m_CrossSections.Count > 0; } }
    public CrossSection activeCrossSection { get; private set; }
    public bool isAvailable { get; private set; }
    public List<MaterialGroup> m_MaterialGroups;

    private List<CrossSection> m_CrossSections;
    private Model model;

    private void Awake()
    {
        // Awake runs before OnEnable on the same component, so model is set before OnEnable
        // subscribes to its events.
        model = gameObject.GetFirstComponentUpward<Model>();

        activeCrossSection = null;
        isAvailable = false;

        CrossSection[] cross = GetComponentsInChildren<CrossSection>();
        m_CrossSections = new List<CrossSection>();
        m_CrossSections.Capacity = cross.Length;
        m_CrossSections.AddRange(cross);
    }

    private void Start()
    {
    }

    private void OnEnable()
    {
        model.WorkGroupReturn += WorkGroupReturn;
        model.WorkGroupChanged += WorkGroupChanged;
    }

    private void OnDisable()
    {
        model.WorkGroupReturn -= WorkGroupReturn;
        model.WorkGroupChanged -= WorkGroupChanged;
    }

    private void LateUpdate()
    {
        // Refreshed every frame, even while hidden, so callers can tell whether showing would find
        // any section.
        isAvailable = IsAnyCrossSectionAvailable();
        if (!isShown)
            return;

        CrossSection best = FindBestCrossSection(GameCamera.Instance.WorldCamera.transform);

        // Listeners hear only real changes; a null best deactivates the old section and reports
        // null.
        if (best != activeCrossSection)
        {
            if (activeCrossSection)
                activeCrossSection.Deactivate();
            activeCrossSection = best;

            if (activeCrossSection)
                activeCrossSection.Activate();

            if (model.CrossSectionChanged != null)
                model.CrossSectionChanged(activeCrossSection);
        }
    }

    public List<Material> GetMaterialsToHide()
    {
        List<Material> materialsToHide = new List<Material>();

        for (int i = 0; i < m_CrossSections.Count; i++)
            for (int j = 0; j < m_CrossSections[i].MaterialsToHide.Count; j++)
                materialsToHide.AddUnique(m_CrossSections[i].MaterialsToHide[j]);

        return materialsToHide;
    }

    public MaterialGroup FindMaterialGroup(Material material)
    {
        // The inner Find returns a Material, which Unity converts to true when it is not null, so
        // a group matches when any of its materials compares equal by name; the result is null
        // when no group matches.
        return m_MaterialGroups.Find(mg => { return mg.m_Materials.Find(m => { return TelrotroUtils.CompareMaterialsByName(m, material, false); }); });
    }

    private bool IsAnyCrossSectionAvailable()
    {
        for (int i = 0; i < m_CrossSections.Count; i++)
            if (m_CrossSections[i].isAvailable)
                return true;

        return false;
    }

    private CrossSection FindBestCrossSection(Transform viewer)
    {
        float bestAngle = float.PositiveInfinity;
        // Stays -1 when no section is available, so the method returns null.
        int bestIdx = -1;

        for (int i = 0; i < m_CrossSections.Count; i++)
        {
            if (!m_CrossSections[i].isAvailable)
                continue;

            // Sections with no objects to show aim at the model's bounds center instead.
            Vector3 center = m_CrossSections[i].ObjectsToShow.Count > 0 ? m_CrossSections[i].ObjectsToShow[0].transform.position : model.bounds.center;
            Vector3 worldToCenter = center - viewer.position;
            Vector3 crossToCenter = center - m_CrossSections[i].transform.position;

            // Both vectors point at the center, so a small angle means the camera sits on the
            // section's side: with the viewer at (0,0,-10), the center at the origin and the
            // section at (0,0,-1), the angle is 0; with the section at (0,0,1) it is 180.
            float angle = Vector3.Angle(worldToCenter, crossToCenter);
            if (angle < bestAngle)
            {
                bestAngle = angle;
                bestIdx = i;
            }
        }

        return bestIdx >= 0 ? m_CrossSections[bestIdx] : null;
    }

    public void ShowCrossSection(bool show)
    {
        // Asking for the current state again, or having no sections, does nothing.
        if (show == isShown || !hasCrossSections)
            return;

        // The old section is cleared first and null is reported, so listeners see null before any
        // new section.
        if (activeCrossSection)
        {
            activeCrossSection.Deactivate();
            activeCrossSection = null;

            if (model.CrossSectionChanged != null)
                model.CrossSectionChanged(activeCrossSection);
        }

        if (show)
        {
            activeCrossSection = FindBestCrossSection(GameCamera.Instance.WorldCamera.transform);

            if (activeCrossSection)
                activeCrossSection.Activate();

            if (model.CrossSectionChanged != null)
                model.CrossSectionChanged(activeCrossSection);
        }

        isShown = show;

        Game.Instance.ModelPartSelector.PrepareRenderTextureForAreaScan(5);
    }
    
    public bool InjectObjectToHide(GameObject objectToHide, GameObject newObjectToHide)
    {
        bool found = false;

        for (int i = 0; i < m_CrossSections.Count; i++)
            found |= m_CrossSections[i].InjectObjectToHide(objectToHide, newObjectToHide);

        return found;
    }

    public void ResetInjection()
    {
        for (int i = 0; i < m_CrossSections.Count; i++)
            m_CrossSections[i].ResetInjection();
    }

    private void WorkGroupReturn(Group newGroup)
    {
        ShowCrossSection(false);
    }

    private void WorkGroupChanged(Group workGroup, Group addedGroup, E_ChangeWG_Reason reason)
    {
        // Only an empty work group hides the cross section.
        if (workGroup.empty)
            ShowCrossSection(false);
    }
}
