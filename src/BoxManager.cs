using UnityEngine;

// The scene's kit boxes, its children; a kit finds its box here by name.
public class BoxManager : MonoBehaviour
{
	public AudioClip BoxOpening;

	public static BoxManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public Box FindBox(string boxName)
	{
		Box[] boxes = GetComponentsInChildren<Box>(true);
		for (int i = 0; i < boxes.Length; i++)
		{
			if (boxes[i].name == boxName)
			{
				return boxes[i];
			}
		}
		return null;
	}
}
