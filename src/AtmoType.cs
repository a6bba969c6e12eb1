/// <summary>
/// Five atmosphere kinds; None is zero, so an unset value means None.
/// </summary>
public enum AtmoType
{
	None,
	Inside,
	Outside,
	Night,
	Birds
}
