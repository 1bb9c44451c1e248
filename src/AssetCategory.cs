/// <summary>
/// Tags an asset as ordinary (NONE) or as background music.
/// </summary>
public enum AssetCategory
{
	NONE,
	BACK_MUSIC
}
