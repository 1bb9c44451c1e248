/*
 * Loads sprite textures and audio clips from files under ResourcePath through coroutines that
 * report results through a callback. Textures are read as raw bytes and decoded by one of three
 * private decoders, chosen by the static Format, so set Format and ResourcePath before the first
 * load. A missing file or a decoding exception yields a placeholder object instead of null.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class AssetLoader
{
	public enum ImageFormat
	{
		BITMAP,
		PVRTC,
		PVRTC_V2
	}

	public static AssetLoader.ImageFormat Format;

	public static string AssetsPath;

	public static string ResourcePath;

	/// <summary>
	/// Built on first use, then shared by every failed texture load, so changing it changes the
	/// placeholder everywhere.
	/// </summary>
	private static Texture2D _texture_blank = null;

	private static Texture2D _TextureBlank
	{
		get
		{
			if (_texture_blank == null)
			{
				_texture_blank = new Texture2D(4, 4);
				_texture_blank.name = "blank";
				_texture_blank.SetPixels32(Texture2D.whiteTexture.GetPixels32());
				_texture_blank.Apply();
			}
			return _texture_blank;
		}
	}

	public static string SpritePath
	{
		get
		{
			// ResourcePath is joined as is, so it needs a trailing separator: "/data/" gives
			// "/data/Sprites/".
			return AssetLoader.ResourcePath + "Sprites/";
		}
	}

	public static string AudioPath
	{
		get
		{
			return AssetLoader.ResourcePath + "Audios/";
		}
	}

	private static Texture2D _LoadBitmap(byte[] buffer)
	{
		// 2x2 is only a starting size, because LoadImage resizes the texture to the decoded image;
		// the last argument marks the texture as linear.
		Texture2D texture2D = new Texture2D(2, 2, TextureFormat.ARGB32, false, true);
		texture2D.LoadImage(buffer);
		return texture2D;
	}

	private static Texture2D _LoadPVRTC_V1(byte[] buffer)
	{
		// Header is 9 bytes: byte 0 picks the format (2 gives PVRTC_RGBA4, 1 gives ARGB32,
		// anything else RGB24), bytes 1-4 give the width and bytes 5-8 the height. The remaining
		// bytes are uploaded raw, so their length must fit that format and size.
		Texture2D texture2D = new Texture2D(BitConverter.ToInt32(buffer, 1), BitConverter.ToInt32(buffer, 5), buffer[0] == 2 ? TextureFormat.PVRTC_RGBA4 : buffer[0] == 1 ? TextureFormat.ARGB32 : TextureFormat.RGB24, false, true);
		byte[] pixels = new byte[buffer.Length - 9];
		Buffer.BlockCopy(buffer, 9, pixels, 0, pixels.Length);
		texture2D.LoadRawTextureData(pixels);
		texture2D.Apply();
		return texture2D;
	}

	private static Texture2D _LoadPVRTC_V2(byte[] buffer)
	{
		ushort marker = BitConverter.ToUInt16(buffer, 0);
		// Two marker values in the first two bytes send the buffer to the bitmap decoder instead.
		if (marker == 20617 || marker == 55551)
		{
			return AssetLoader._LoadBitmap(buffer);
		}
		int height = BitConverter.ToInt32(buffer, 24);
		int width = BitConverter.ToInt32(buffer, 28);
		Texture2D texture2D = new Texture2D(width, height, TextureFormat.PVRTC_RGBA4, false, true);
		int metadataLength = BitConverter.ToInt32(buffer, 48);
		// Height is read at offset 24, width at 28 and a metadata length at 48, and pixels start
		// after that metadata; for example, a length of 0 puts them at byte 52.
		int pixelsStart = 52 + metadataLength;
		byte[] pixels = new byte[buffer.Length - pixelsStart];
		Buffer.BlockCopy(buffer, pixelsStart, pixels, 0, pixels.Length);
		texture2D.LoadRawTextureData(pixels);
		texture2D.Apply();
		return texture2D;
	}

	public static IEnumerator CoLoadTexture(string file_name, Action<Texture2D> callback)
	{
		string url = AssetLoader.SpritePath + file_name;

		bool fileExist = File.Exists(url);

		WWW www = null;
		if (fileExist) {
			www = new WWW ("file://" + url);
		}

		if (fileExist) {
			yield return www;
		} else {
			Debug.Log ("file not found:" + url);
			callback.Invoke(_TextureBlank);
			yield break;
		}
		Texture2D texture = AssetLoader._TextureBlank;
		try
		{
            switch (AssetLoader.Format)
            {
                case AssetLoader.ImageFormat.BITMAP:
                    texture = _LoadBitmap(www.bytes);
                    break;
                case AssetLoader.ImageFormat.PVRTC:
                    texture = _LoadPVRTC_V1(www.bytes);
                    break;
                case AssetLoader.ImageFormat.PVRTC_V2:
                    texture = _LoadPVRTC_V2(www.bytes);
                    break;
            }
			texture.name = file_name;
		}
		catch (Exception ex)
		{
			// Any decoder exception, such as a buffer shorter than the header offsets, falls back
			// to the placeholder.
			texture = AssetLoader._TextureBlank;
			Debug.LogError("load image error: " + ex);
		}
		www.Dispose();
		callback.Invoke(texture);
	}

	public static IEnumerator CoLoadAudio(string file_name,Action<AudioClip> callback)
	{
		string url = AudioPath + file_name;
		bool fileExist = File.Exists(url);
		WWW www = null;
		if(fileExist){
			www = new WWW("file://" + url);
		}
		if (fileExist) {
			yield return www;
			AudioClip audio = www.GetAudioClip(false,false);
			www = null;
			callback.Invoke(audio);
		} else {
			Debug.Log ("file not found:" + url);
			// Missing files get an 8-sample, 2-channel clip at 16 Hz, so the callback still
			// receives an AudioClip.
			AudioClip audio = AudioClip.Create("EmptyAudio",8,2,16,false);
			callback.Invoke(audio);
		}
	}
}
