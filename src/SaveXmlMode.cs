/// <summary>
/// Chooses between the export and normal modes of saving XML.
/// </summary>
public enum SaveXmlMode
{
	Export,
	Normal
}
