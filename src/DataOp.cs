/// <summary>
/// Data operation modes: new, select, preview or modify.
/// </summary>
public enum DataOp
{
	New,
	Select,
	Preview,
	Modify
}
