/// <summary>
/// The tutorial's steps, consecutive and in display order, ending with End.
/// </summary>
public enum TutorialStateEnum
{
	Tap,
	DoubleJump,
	Dive,
	Time,
	GetTime,
	End
}
