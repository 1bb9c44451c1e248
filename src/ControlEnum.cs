/// <summary>
/// Playback control commands: pause, resume, next and previous.
/// </summary>
public enum ControlEnum
{
	pause,
	resume,
	next,
	previous
}
