/*
 * A lazily created single instance holds one Node at a time as a node clipboard, and each set
 * replaces it.
 */
using UnityEngine;

public class ShearPlate
{
	private static ShearPlate instance;

	private Node curData;

	public static ShearPlate Instance
	{
		get
		{
			if (ShearPlate.instance == null)
			{
				ShearPlate.instance = new ShearPlate();
			}
			return ShearPlate.instance;
		}
	}

	public Node CurData
	{
		get
		{
			return this.curData;
		}
		set
		{
			this.curData = value;
		}
	}
}
