using System.Collections.Generic;
using UnityEngine;

// A kit's assembly manual: its chapters (one per bag) and their pages.
public class AssemblyManualContent : MonoBehaviour
{
	public List<ManualChapter> Chapters = new List<ManualChapter>();
}
