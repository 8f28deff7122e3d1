/// <summary>
/// Credentials format outcomes; Valid is 0, so the default means no error.
/// </summary>
public enum E_CredentialsFormatError
{
	Valid,
	TooShort,
	TooLong,
	InvalidCharacters,
}
