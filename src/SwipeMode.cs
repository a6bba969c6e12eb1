/// <summary>
/// How a swipe must meet a rect: Out starts inside it and ends outside; OutOrOver may also cross it.
/// </summary>
public enum SwipeMode
{
	Out,
	OutOrOver
}
