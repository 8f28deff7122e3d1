using System;

// A serialized text ID of the TextDatabase.
[Serializable]
public struct LocalizedText
{
	public int m_TextID;

	public static explicit operator int(LocalizedText text)
	{
		return text.m_TextID;
	}
}
