/// <summary>
/// Tree depths; page through backMusic also serve as XML element names during parsing.
/// </summary>
public enum NodeLevel
{
	project,
	episode,
	page,
	asset,
	action,
	backMusic,
	otherAsset,
	max
}
