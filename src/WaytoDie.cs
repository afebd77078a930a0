/// <summary>
/// How a run ended, for the text shown before game over.
/// </summary>
public enum WaytoDie
{
	TimeOut,
	Bomb
}
