// Format checks of the user names and passwords typed into a GuiTextInput.
public enum E_UserAcctKind
{
	Normal,
}

public static class UserUtility
{
	private const int USERNAME_MIN_LENGTH = 3;
	private const int USERNAME_MAX_LENGTH = 32;
	private const int PASSWORD_MIN_LENGTH = 6;
	private const int PASSWORD_MAX_LENGTH = 64;

	// A user name is 3 to 32 letters, digits, '.', '-' or '_', starting with a letter or digit.
	public static E_CredentialsFormatError HasUsernameValidFormat(string name, E_UserAcctKind kind)
	{
		if (string.IsNullOrEmpty(name) || name.Length < USERNAME_MIN_LENGTH)
		{
			return E_CredentialsFormatError.TooShort;
		}
		if (name.Length > USERNAME_MAX_LENGTH)
		{
			return E_CredentialsFormatError.TooLong;
		}
		if (!IsAsciiLetterOrDigit(name[0]))
		{
			return E_CredentialsFormatError.InvalidCharacters;
		}
		foreach (char c in name)
		{
			if (!IsAsciiLetterOrDigit(c) && c != '.' && c != '-' && c != '_')
			{
				return E_CredentialsFormatError.InvalidCharacters;
			}
		}
		return E_CredentialsFormatError.Valid;
	}

	// A password is 6 to 64 printable ASCII characters without spaces.
	public static E_CredentialsFormatError HasPasswordValidFormat(string password)
	{
		if (string.IsNullOrEmpty(password) || password.Length < PASSWORD_MIN_LENGTH)
		{
			return E_CredentialsFormatError.TooShort;
		}
		if (password.Length > PASSWORD_MAX_LENGTH)
		{
			return E_CredentialsFormatError.TooLong;
		}
		foreach (char c in password)
		{
			if (c <= ' ' || c > '~')
			{
				return E_CredentialsFormatError.InvalidCharacters;
			}
		}
		return E_CredentialsFormatError.Valid;
	}

	private static bool IsAsciiLetterOrDigit(char c)
	{
		return (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9');
	}
}
