using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// One bag of a kit's box: the parts whose Part.Bag names it, the manual chapter they are built in,
// and the work group the bag's assembly is stored in while another bag is being built.
public class Bag : MonoBehaviour
{
	private const float CoverFadeTime = 0.5f;

	public float m_Scale = 1f;
	public int m_BagNameTextID;
	// Pulled out of its case; Box keeps it.
	public bool m_OpenBag;
	public int chapterIndex;
	// A part taken out on its own when the bag is first opened.
	public Part initialPart;

	private List<Part> m_Parts = new List<Part>();

	public Renderer cover { get; set; }
	public Transform caseRoot { get; set; }
	public Vector3 caseOriginalPos { get; set; }
	public Group workGroupStore { get; private set; }
	public bool fadeInProgress { get; private set; }

	// The bag's parts not yet built into a work group.
	public List<Part> parts
	{
		get { return m_Parts.FindAll(p => !IsAssembled(p)); }
	}

	// The bag's parts built into the work group or into the bag's store.
	public List<Part> assembledParts
	{
		get { return m_Parts.FindAll(IsAssembled); }
	}

	public bool assembled
	{
		get { return !m_Parts.Exists(p => !IsAssembled(p)); }
	}

	// Nothing of the bag has been built yet.
	public bool virgin
	{
		get { return !m_Parts.Exists(IsAssembled); }
	}

	public void Init()
	{
		Model model = GameObjectUtils.GetFirstComponentUpward<Model>(gameObject);
		m_Parts = model != null ? model.AllParts.FindAll(p => p.Bag == this) : new List<Part>();
	}

	public void Deinit()
	{
		StopAllCoroutines();
		fadeInProgress = false;
		m_Parts.Clear();
	}

	// The store's name starts with the work group's, which is how a save tells stored parts.
	public void CreateWorkGroup()
	{
		if (workGroupStore == null)
		{
			workGroupStore = new Group(Model.nameWorkGroup + "_" + name, true);
		}
	}

	public void DestroyWorkGroup()
	{
		if (workGroupStore != null)
		{
			workGroupStore.Destroy(false);
			workGroupStore = null;
		}
	}

	// The bag is drawn while it still holds parts.
	public void UpdateShownParts()
	{
		Renderer bagRenderer = GetComponent<Renderer>();
		if (bagRenderer != null)
		{
			bagRenderer.enabled = !assembled;
		}
	}

	public void FadeCover(bool fadeOut)
	{
		if (cover == null || !gameObject.activeInHierarchy)
		{
			return;
		}

		StopAllCoroutines();
		StartCoroutine(_FadeCover(fadeOut));
	}

	private IEnumerator _FadeCover(bool fadeOut)
	{
		fadeInProgress = true;
		cover.enabled = true;

		Material material = cover.material;
		Color color = material.color;
		float from = fadeOut ? 1f : 0f;
		for (float time = 0f; time < CoverFadeTime; time += Time.deltaTime)
		{
			color.a = Mathf.Lerp(from, 1f - from, time / CoverFadeTime);
			material.color = color;
			yield return null;
		}

		color.a = 1f - from;
		material.color = color;
		cover.enabled = !fadeOut;
		fadeInProgress = false;
	}

	private static bool IsAssembled(Part part)
	{
		return part.Group != null && part.Group.isWorkGroup && part.Group.Contains(part);
	}
}
