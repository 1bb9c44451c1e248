/*
 * Wraps a list of assets with add, remove and index access, plus filtered views by asset kind.
 */
using System.Collections.Generic;

public class AssetList
{
	private List<Asset> _list = new List<Asset>();

	public AssetList(List<Asset> assets = null)
	{
		if (assets != null)
		{
			// The passed list is kept by reference, not copied, so Add and Remove also change the
			// caller's list.
			this._list = assets;
		}
	}

	public AssetList Textures
	{
		get
		{
			// Each call builds a new list, so adding to the returned view leaves this list
			// unchanged.
			return new AssetList(this._list.FindAll((Asset var) => var is AssetTexture));
		}
	}

	public AssetList Audios
	{
		get
		{
			return new AssetList(this._list.FindAll((Asset var) => var is AssetAudio));
		}
	}

	public AssetList Sequences
	{
		get
		{
			return new AssetList(this._list.FindAll((Asset var) => var is AssetSequence));
		}
	}

	public Asset this[int index]
	{
		get
		{
			return this._list[index];
		}
	}

	public void Add(Asset asset)
	{
		this._list.Add(asset);
	}

	public void Remove(Asset asset)
	{
		this._list.Remove(asset);
	}
}
