/// <summary>
/// Eight directions plus None; the order is not circular, so neighbouring values need not be
/// adjacent directions.
/// </summary>
public enum EightDirections
{
	Up,
	UpRight,
	UpLeft,
	Right,
	DownRight,
	Down,
	DownLeft,
	Left,
	None
}
