/// <summary>
/// Asset kinds; an asset element's type attribute picks its node class.
/// </summary>
public enum AssetType
{
	text,
	sequence,
	image,
	audio
}
