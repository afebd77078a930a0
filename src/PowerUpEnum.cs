/// <summary>
/// The timed power-ups the HUD clock shows.
/// </summary>
public enum PowerUpEnum
{
	TimeFreeze,
	DoublePoints,
	DoubleCoin,
	Magnet
}
