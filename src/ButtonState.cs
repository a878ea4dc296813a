/// <summary>
/// States a button can be in, with Default as value 0, the type's default.
/// </summary>
public enum ButtonState
{
	Default,
	Empty,
	MouseOver,
	Drag,
	Locked,
	NoMana
}
