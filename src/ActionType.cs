/// <summary>
/// Effects an action can apply; transparent is read as transparency.
/// </summary>
public enum ActionType
{
	fadein,
	fadeout,
	zoomin,
	zoomout,
	flipin,
	flipout,
	aperturein,
	apertureout,
	unfold,
	fold,
	shake,
	transfer,
	scale,
	rotate,
	transparency,
	transparent,
	sequence,
	audio,
	backmusic
}
