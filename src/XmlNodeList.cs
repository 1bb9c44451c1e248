using System.Collections;

/// <summary>
/// An ArrayList of XMLNode used as a stack: Pop on an empty list throws
/// ArgumentOutOfRangeException, and Push returns the new count.
/// </summary>
public class XMLNodeList : ArrayList
{
	public XMLNode Pop()
	{
		XMLNode result = (XMLNode)this[base.Count - 1];
		base.Remove(result);
		return result;
	}

	public int Push(XMLNode item)
	{
		base.Add(item);
		return base.Count;
	}
}
