/*
 * Holds the serializable contents of one manual chapter (page textures with the parts each page
 * needs, hint ids and flags, plus separate paper textures) and tracks reading progress in page
 * indices that start at -1.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ManualRequiredPart
{
	public Part RequiredPart;
}

[System.Serializable]
public class ManualRequiredMultiPart
{
	public MultiPart RequiredMultiPart;
}

[System.Serializable]
public class ManualPage
{
	public Texture2D Page;
	public List<ManualRequiredPart> RequiredParts;
	public List<ManualRequiredMultiPart> RequiredMultiParts;
	public int HintTextId;
	public bool PutBack;
	public bool SkipIfExpertMode;
}

[System.Serializable]
public class ManualPaper
{
	public Texture2D Paper;
}

[System.Serializable]
public class ManualChapter 
{
	public List<ManualPage> Pages;
	
	public List<ManualPaper> Papers;
	
	private int m_LeftPageIndex = -1;
	public int leftPageIndex
	{
		get
		{
			return m_LeftPageIndex;
		}
		
		set
		{
			m_LeftPageIndex = value;
			// Clamps the index to the last page, then makes an even result odd, with -1 as the
			// floor: with 4 pages, setting 6 gives 3, setting 2 gives 1 and setting 0 gives -1.
			m_LeftPageIndex = (Pages.Count -1 > m_LeftPageIndex) ? m_LeftPageIndex : Pages.Count - 1;
			
			if(m_LeftPageIndex % 2 == 0)
			{
				m_LeftPageIndex--;
				m_LeftPageIndex = (-1 > m_LeftPageIndex) ? -1 : m_LeftPageIndex;
			}
		}
	}
	
	private int m_FinishedPageIndex = -1;
	public int finishedPageIndex
	{
		get
		{
			return m_FinishedPageIndex;
		}
		
		set
		{
			m_FinishedPageIndex = value;
		}
	}
	
	private int m_ReachedPageIndex = -1;
	public int reachedPageIndex
	{
		get
		{
			return m_ReachedPageIndex;
		}
		
		set
		{
			m_ReachedPageIndex = value;
		}
	}
	
	public int nextAssemblyPageIndex
	{
		get;
		set;
	}
}
