/// <summary>
/// Easing curves, parsed by exact name in EaseTypeDataParaseValue.
/// </summary>
public enum EaseType
{
	linear,
	inquad,
	outquad,
	inoutquad
}
