/*
 * String helpers plus a StringWriter that reports a chosen encoding. CollapseWhiteSpaces, Escape
 * and Unescape each write their result into a StringBuilder through an EncodingStringWriter set to
 * UTF-8, then return its text. RemoveDiacritics depends on MFNormalize, which maps
 * NormalizationForm values to the numeric form codes passed to Normalization. The Fast methods
 * compare characters ordinally, one by one, with no culture rules. Escape and Unescape reverse
 * each other for every escape they both handle.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Globalization;
using Talnovio.Mono.Globalization.Unicode;


/// <summary>
/// StringWriter normally reports UTF-16 as its Encoding. This subclass only changes that reported
/// value; the text still goes into the given StringBuilder.
/// </summary>
public class EncodingStringWriter : StringWriter
{
	private readonly Encoding m_Encoding;

	public EncodingStringWriter( StringBuilder builder, Encoding encoding ) : base( builder )
	{
		m_Encoding = encoding;
	}

	public override Encoding Encoding
	{
		get { return m_Encoding; }
	}
}

public static class StringExtension 
{
	/// <summary>
	/// Determines whether this is NULL or empty string.
	/// </summary>
	public static bool HasValue( this string @this )
	{
		// Returns true only for a non-null, non-empty string.
		return !string.IsNullOrEmpty( @this );
	}

	public static string CollapseWhiteSpaces( this string @this )
	{
		return @this.CollapseWhiteSpaces( true, false );
	}

	public static string CollapseWhiteSpaces( this string @this, bool trim )
	{
		return @this.CollapseWhiteSpaces( trim, false );
	}

	/// <summary>
	/// Only the space character counts as whitespace; tabs are written as text. The variable text
	/// counts non-space characters since the last newline, so a run of spaces is written only when
	/// it comes after text on the same line. With trim, text starts at 0, so leading spaces are
	/// dropped, and trailing spaces are never flushed. For "  a   b  " with trim=false and
	/// condense=true the result is " a b "; with trim=true and condense=false it is "a   b".
	/// </summary>
	public static string CollapseWhiteSpaces( this string @this, bool trim, bool condense )
	{
		var resultStringBuilder = new StringBuilder( @this.Length + 2 );  // just a guess
		int  space              = 0;
		int  text               = trim ? 0 : 1;

		using ( var sw = new EncodingStringWriter( resultStringBuilder, Encoding.UTF8 ) )
		{
			for ( int i = 0, ie = @this.Length; i < ie; i++ )
			{
				char c = @this[i];

				switch ( c )
				{
					case ' ':
							space++;
							break;
					// A newline drops any pending spaces and resets text, so spaces at the start
					// of every following line are removed even when trim is false.
					case '\n':
							space = 0;
							text  = 0;
							sw.Write( '\n' );
							break;
					default:
							if ( space > 0 && text > 0 )
							{
								if( condense )
								{
									sw.Write( ' ' );
								}
								else
								{
									sw.Write( new string( c: ' ', count: space ) );
								}
							}

							space = 0;
							text++;
							sw.Write( c );
							break;
				}
			}

			// Without trim, spaces pending at the end of the string are written once the loop
			// ends.
			if ( !trim && space > 0 && text > 0 )
			{
				if(condense)
				{
					sw.Write( ' ' );
				}
				else
				{
					sw.Write( new string( c: ' ', count: space ) );
				}
			}

			return sw.ToString();
		}
	}

	public static string AsciiOnly(this string @this, bool includeExtendedAscii) 
	{
		var upperLimit = includeExtendedAscii ? 255 : 127;   //Call i.e.Convert.ToInt32('~' + 1);
		var chars = @this.Where( ch => ch <= upperLimit ).ToArray();
		return new string( chars );
	}

	/// <summary>
	/// Decomposes to FormD, drops nonspacing marks, then recomposes to FormC, so "é" becomes "e"
	/// plus a combining accent and ends as "e". Null or empty input returns an empty string.
	/// </summary>
	public static string RemoveDiacritics(this string @this)
	{
		if ( String.IsNullOrEmpty( @this ) )
			return String.Empty;

		var formatedString = @this.MFNormalize( NormalizationForm.FormD );
		var stringBuilder = new StringBuilder();

		for ( int i = 0; i < formatedString.Length; i++ )
		{
			var category = CharUnicodeInfo.GetUnicodeCategory( formatedString[i] );
			if ( category != UnicodeCategory.NonSpacingMark )
				stringBuilder.Append( formatedString[i] );
		}

		return stringBuilder.ToString().MFNormalize();   // NormalizationForm.FormC default (recomposition)
	}

	public static string MFNormalize( this string @this, NormalizationForm form = NormalizationForm.FormC )
	{
		// Any form other than the three listed cases falls into the FormC branch.
		switch( form )
		{
			case NormalizationForm.FormD:
				return Normalization.Normalize( @this, 1 ); // NFD
			case NormalizationForm.FormKC:
				return Normalization.Normalize( @this, 2 ); // NFKC
			case NormalizationForm.FormKD:
				return Normalization.Normalize( @this, 3 ); // NFKD
			default: //NormalizationForm.FormC
				return Normalization.Normalize( @this, 0 ); // NFC
		}
	}

	public static bool MFIsNormalized( this string @this, NormalizationForm form = NormalizationForm.FormC )
	{
		switch( form )
		{
			case NormalizationForm.FormD:
				return Normalization.IsNormalized( @this, 1 ); // NFD
			case NormalizationForm.FormKC:
				return Normalization.IsNormalized( @this, 2 ); // NFKC
			case NormalizationForm.FormKD:
				return Normalization.IsNormalized( @this, 3 ); // NFKD
			default: //NormalizationForm.FormC
				return Normalization.IsNormalized( @this, 0 ); // NFC
		}
	}

	/// <summary>
	/// Throws ArgumentNullException when pattern is null. An empty pattern returns true, and equal
	/// lengths reduce to an ordinal string equality check.
	/// </summary>
	public static bool FastStartsWith( this string @this, string pattern )
	{
		if(pattern == null)
		{
			throw new ArgumentNullException();
		}

		int stringLen = @this.Length;
		int patternLen = pattern.Length;

		if(stringLen < patternLen)
		{
			return false;
		}
		//if ends are pinned they are equal!
		else if(stringLen == patternLen)
		{
			return @this.Equals(pattern);
		}
		else
		{
			int i; 
			for(i = 0; i < patternLen; i++)
			{
				if( @this[i] != pattern[i]  )
				{
					return false;
				}
			}
		}
		return true;
	}

	public static bool FastEndsWith( this string @this, string pattern )
	{
		if(pattern == null)
		{
			throw new ArgumentNullException();
		}

		int stringLen = @this.Length;
		int patternLen = pattern.Length;

		if(stringLen < patternLen)
		{
			return false;
		}
		else if(stringLen == patternLen)
		{
			return @this.Equals(pattern);
		}
		else
		{
			int i; 
			// Compares from the end backwards: for "report.txt" and ".txt", i=1 compares index 9
			// with index 3 and stops at i=4.
			for(i = 1; i <= patternLen; i++)
			{
				if( @this[stringLen - i] != pattern[patternLen - i] )
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Linear scan returning the first matching index, or -1 when the character is absent or the
	/// string is empty.
	/// </summary>
	public static int FastIndexOf( this string @this, char ch )
	{
		int stringLen = @this.Length;
		if( stringLen == 0 )
		{
			return -1;
		}
		else if ( stringLen == 1 ) 
		{
			return ( @this[0] == ch ) ? 0 : -1;
		}
		else
		{
			for( int i = 0; i < stringLen; i++ )
			{
				if( @this[i] == ch )
					return i;
			}
		}
		return -1;
	}

	public static int FastCompareTo( this string @this, string pattern )
	{
		// Ordinal comparison by character code; only the sign of the result carries meaning.
		return string.CompareOrdinal( @this, pattern );
	}

	public static string Escape( this string @this ) 
	{
		var resultStringBuilder = new StringBuilder( @this.Length + 2 );  // just a guess

		using ( var sw = new EncodingStringWriter( resultStringBuilder, Encoding.UTF8 ) )
		{
			for ( int i = 0, ie = @this.Length; i < ie; i++ )
			{
				char c = @this[i];

				switch ( c ) 
				{
					case '"':
						sw.Write( "\\\"" );
						break;
					case '\\':
						sw.Write( "\\\\" );
						break;
					case '\0':
						sw.Write( "\\0" );
						break;
					case '\a':
						sw.Write( "\\a" );
						break;
					case '\b':
						sw.Write( "\\b" );
						break;
					case '\f':
						sw.Write( "\\f" );
						break;
					case '\n':
						sw.Write( "\\n" );
						break;
					case '\r':
						sw.Write( "\\r" );
						break;
					case '\t':
						sw.Write( "\\t" );
						break;
					case '\v':
						sw.Write( "\\v" );
						break;
					default:
						if ( Char.GetUnicodeCategory( c ) != UnicodeCategory.Control )
						{
							sw.Write(  c );
						}
						else
						{
							sw.Write( "\\u" );
							sw.Write( ( (ushort)c ).ToString( "x4" ) );
						}
						break;
				}
			}

			return sw.ToString();
		}
	}

	public static string Unescape( this string @this )
	{
		var resultStringBuilder = new StringBuilder( @this.Length + 2 );  // just a guess
		using ( var sw = new EncodingStringWriter( resultStringBuilder, Encoding.UTF8 ) )
		{
			var i  = 0;
			var ie = @this.Length;

			while ( i < ie )
			{
				var c = @this[i++];

				// A trailing lone backslash is written as is. An unrecognized escape such as "\q"
				// writes the backslash, and the next iteration writes q, leaving it unchanged.
				if ( c == '\\' && i < ie )
				{
					switch ( @this[i] ) 
					{
						case '"':
							sw.Write( '"' );
							i++;
							break;
						case '\\':
							sw.Write( '\\' );
							i++;
							break;
						case '0':
							sw.Write( '\0' );
							i++;
							break;
						case 'a':
							sw.Write( '\a' );
							i++;
							break;
						case 'b':
							sw.Write( '\b' );
							i++;
							break;
						case 'f':
							sw.Write( '\f' );
							i++;
							break;
						case 'n':
							sw.Write( '\n' );
							i++;
							break;
						case 'r':
							sw.Write( '\r' );
							i++;
							break;
						case 't':
							sw.Write( '\t' );
							i++;
							break;
						case 'v':
							sw.Write( '\v' );
							i++;
							break;
						case 'u':
							var utf16 = UInt16.Parse( @this.Substring( i + 1, 4 ), NumberStyles.HexNumber );
							sw.Write( (char)utf16 );
							i += 5;
							break;
						default:
							sw.Write( c );
							break;
					}
				}
				else
				{
					sw.Write( c );
				}
			}

			return sw.ToString();
		}
	}
}
