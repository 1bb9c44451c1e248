/// <summary>
/// Error states; NotError is the default zero value.
/// </summary>
public enum Error
{
	NotError,
	AssetsError,
	PlayerError,
	NotFoundPage
}
