/// <summary>
/// Facing of the stups row, copied to each figure's lookDir; None is the default.
/// </summary>
public enum Direction
{
	None,
	Left,
	Right
}
