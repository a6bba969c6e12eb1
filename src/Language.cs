/// <summary>
/// Two languages; En is zero, so an unset field holds En.
/// </summary>
public enum Language
{
	En,
	Fr
}
