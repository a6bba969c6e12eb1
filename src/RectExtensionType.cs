/// <summary>
/// The side of a rect that SpriteUtils.GetRect extends to the screen edge.
/// </summary>
public enum RectExtensionType
{
	LEFT,
	RIGHT
}
