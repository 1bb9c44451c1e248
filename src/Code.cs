/// <summary>
/// Two-value outcome of an operation: Failed is 0, Succeed is 1.
/// </summary>
public enum Code
{
	Failed,
	Succeed
}
