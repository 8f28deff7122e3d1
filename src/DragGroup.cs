using System.Collections.Generic;
using UnityEngine;

// The group the player drags from the inventory onto the kit. The group's parts follow the finger;
// near the place where they belong in the kit they snap there, and released there (or anywhere
// while the work group is still empty) they join the work group.
public class DragGroup
{
	private const float SnapDistance = 40f;

	private readonly Player m_Player;
	private Part[] m_Parts;
	private Vector3[] m_PartPositions;
	private Vector3 m_Home;
	private float m_Depth;

	public DragGroup(Player player)
	{
		m_Player = player;
	}

	public Group OriginalGroup { get; private set; }
	public Group DraggedGroup { get; private set; }
	public bool IsSnapped { get; private set; }

	public bool BeginDrag(Group group, Vector3 screenPos)
	{
		if (group == null || group.empty || DraggedGroup != null)
		{
			return false;
		}

		OriginalGroup = group;
		DraggedGroup = group;
		IsSnapped = false;

		// Parents first, so that moving a part does not move a part set before it.
		List<Part> parts = new List<Part>(group.parts);
		parts.Sort((a, b) => Depth(a.transform).CompareTo(Depth(b.transform)));
		m_Parts = parts.ToArray();
		m_PartPositions = new Vector3[m_Parts.Length];
		for (int i = 0; i < m_Parts.Length; i++)
		{
			m_PartPositions[i] = m_Parts[i].transform.position;
		}

		// The group is carried at the depth of its place in the kit.
		m_Home = group.bounds.center;
		m_Depth = GameCamera.Instance.CurrentCamera.WorldToScreenPoint(m_Home).z;

		group.Show(E_ShowStyle.Normal);

		if (m_Player.DragBegins != null)
		{
			m_Player.DragBegins(OriginalGroup, DraggedGroup);
		}

		UpdateDrag(screenPos);
		return true;
	}

	public void UpdateDrag(Vector2 screenPos)
	{
		if (DraggedGroup == null)
		{
			return;
		}

		Camera camera = GameCamera.Instance.CurrentCamera;
		Vector2 homeOnScreen = camera.WorldToScreenPoint(m_Home);
		IsSnapped = Vector2.Distance(screenPos, homeOnScreen) < GameGui.ToDpi(SnapDistance) && DraggedGroup.CanBePlaced(true);

		Vector3 offset = IsSnapped ? Vector3.zero : camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, m_Depth)) - m_Home;
		MoveParts(offset);
	}

	// workGroupEmpty: the group is the first of the build, so it needs no place to snap to.
	public void EndDrag(bool workGroupEmpty)
	{
		if (DraggedGroup == null)
		{
			return;
		}

		Group original = OriginalGroup;
		Group dragged = DraggedGroup;
		bool placed = (IsSnapped || workGroupEmpty) && original.CanBePlaced(true);

		MoveParts(Vector3.zero);

		Model model = Game.Instance.Model;
		if (placed)
		{
			m_Player.PlaySound(model.SnapSound);
			// A stored bag assembly comes in as a drag, a group of parts connects to the build.
			model.AddToWorkGroup(original, original.isWorkGroup ? E_ChangeWG_Reason.Drag : E_ChangeWG_Reason.Connect);
		}
		else
		{
			original.Show(E_ShowStyle.Hide);
			m_Player.PlaySound(model.UnSnapSound);
		}

		// Raised while the drag is still on, so that handlers can read it.
		if (m_Player.DragEnds != null)
		{
			m_Player.DragEnds(original, dragged, placed);
		}

		OriginalGroup = null;
		DraggedGroup = null;
		IsSnapped = false;
		m_Parts = null;
		m_PartPositions = null;
	}

	private void MoveParts(Vector3 offset)
	{
		for (int i = 0; i < m_Parts.Length; i++)
		{
			if (m_Parts[i] != null)
			{
				m_Parts[i].transform.position = m_PartPositions[i] + offset;
			}
		}

		if (!DraggedGroup.empty)
		{
			DraggedGroup.RecalculateBounds();
		}
	}

	private static int Depth(Transform transform)
	{
		int depth = 0;
		for (Transform parent = transform.parent; parent != null; parent = parent.parent)
		{
			depth++;
		}
		return depth;
	}
}
