/// <summary>
/// Audio roles, parsed by exact name in AudioTypeDataParaseValue.
/// </summary>
public enum AudioType
{
	effect,
	dialogue,
	background
}
