/// <summary>
/// Player states: playing, paused, loading or stopped.
/// </summary>
public enum PlayState
{
	Playing,
	Paused,
	Loading,
	Stopped
}
