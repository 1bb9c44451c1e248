/*
 * Runs AssetLoader's texture and audio coroutines on files written to a temporary folder, and
 * takes AssetManager through parsing an importAssets list, loading, unloading and clearing. Each
 * test gets its own folder with Sprites and Audios subfolders: the constructor creates it and
 * points the static ResourcePath at it, and Dispose deletes it. Each coroutine is run to its end
 * by calling MoveNext in a loop, and its callback stores the result in a local.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class AssetTests : IDisposable
{
    /// <summary>
    /// The GUID gives each test instance its own folder, so no two tests share files.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "assets-" + Guid.NewGuid().ToString("N"));

    public AssetTests()
    {
        Directory.CreateDirectory(Path.Combine(_dir, "Sprites"));
        Directory.CreateDirectory(Path.Combine(_dir, "Audios"));
        AssetLoader.ResourcePath = _dir + "/";
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    /// <summary>
    /// Writes the bytes to Sprites/t.img; with null it asks for missing.img, which is never
    /// written. The static Format is set before the load starts.
    /// </summary>
    private Texture2D Texture(AssetLoader.ImageFormat format, byte[] bytes)
    {
        if (bytes != null)
        {
            File.WriteAllBytes(Path.Combine(_dir, "Sprites", "t.img"), bytes);
        }
        AssetLoader.Format = format;
        Texture2D texture = null;
        var routine = AssetLoader.CoLoadTexture(bytes == null ? "missing.img" : "t.img", var => texture = var);
        // Steps the coroutine until it finishes, so the texture has been passed to the callback
        // before the method returns.
        while (routine.MoveNext())
        {
        }
        return texture;
    }

    /// <summary>
    /// Makes a zeroed buffer and writes each value as a 4-byte int in the machine's byte order; for
    /// example, Header(12, (1, 8), (5, 4)) puts 8 in bytes 1–4 and 4 in bytes 5–8.
    /// </summary>
    private static byte[] Header(int length, params (int offset, int value)[] fields)
    {
        var bytes = new byte[length];
        foreach (var field in fields)
        {
            BitConverter.GetBytes(field.value).CopyTo(bytes, field.offset);
        }
        return bytes;
    }

    [Fact]
    public void TexturesAreReadInTheEpisodesImageFormat()
    {
        // In BITMAP format the file's bytes are kept as they are, in an ARGB32 texture named after
        // the file.
        byte[] png = File.ReadAllBytes(Path.Combine(PlayerScene.EpisodePath, "Resources", "Sprites", "pic.png"));
        Texture2D bitmap = Texture(AssetLoader.ImageFormat.BITMAP, png);
        Assert.Equal(("t.img", TextureFormat.ARGB32), (bitmap.name, bitmap.format));
        Assert.Equal(png, bitmap.GetRawTextureData());

        // Byte 0 holds the kind, offset 1 the width 8 and offset 5 the height 4; that leaves 3 of
        // the 12 bytes as data. Kinds 2, 1 and 0 give PVRTC_RGBA4, ARGB32 and RGB24.
        byte[] v1 = Header(12, (1, 8), (5, 4));
        foreach (var (kind, format) in new[] { (2, TextureFormat.PVRTC_RGBA4), (1, TextureFormat.ARGB32), (0, TextureFormat.RGB24) })
        {
            v1[0] = (byte)kind;
            Texture2D texture = Texture(AssetLoader.ImageFormat.PVRTC, v1);
            Assert.Equal((8, 4, format, 3), (texture.width, texture.height, texture.format, texture.GetRawTextureData().Length));
        }

        // In the 62-byte v2 header, offset 24 holds the height 16 and offset 28 the width 32; with
        // 4 at offset 48, 6 bytes are left as data.
        Texture2D v2 = Texture(AssetLoader.ImageFormat.PVRTC_V2, Header(62, (24, 16), (28, 32), (48, 4)));
        Assert.Equal((32, 16, TextureFormat.PVRTC_RGBA4, 6), (v2.width, v2.height, v2.format, v2.GetRawTextureData().Length));
        // Under PVRTC_V2, input that is not a v2 header, such as the PNG or the three-byte buffer,
        // still comes back as an ARGB32 texture.
        Assert.Equal(TextureFormat.ARGB32, Texture(AssetLoader.ImageFormat.PVRTC_V2, png).format);
        Assert.Equal(TextureFormat.ARGB32, Texture(AssetLoader.ImageFormat.PVRTC_V2, new byte[] { 0xFF, 0xD8, 0xFF }).format);
    }

    [Fact]
    public void MissingOrBrokenFilesGiveTheBlankTextureOrTheEmptyClip()
    {
        // A missing file and a two-byte PVRTC file both give the texture named "blank" in place of
        // a result.
        Assert.Equal("blank", Texture(AssetLoader.ImageFormat.BITMAP, null).name);
        Assert.Equal("blank", Texture(AssetLoader.ImageFormat.PVRTC, new byte[] { 2, 1 }).name);

        AudioClip clip = null;
        var routine = AssetLoader.CoLoadAudio("missing.wav", var => clip = var);
        while (routine.MoveNext())
        {
        }
        // A missing audio file gives a clip named EmptyAudio with 8 samples, 2 channels and a
        // frequency of 16.
        Assert.Equal(("EmptyAudio", 8, 2, 16), (clip.name, clip.samples, clip.channels, clip.frequency));
    }

    [Fact]
    public void AssetManagerHoldsAssetsByTitleAndLoadsAndUnloadsThem()
    {
        // The scene gives the test a frame loop, so scene.Frames can run the loads that
        // manager.Load starts.
        using (var scene = new PlayerScene())
        {
            var document = new XmlDocument();
            document.LoadXml("<importAssets><asset type='image' uniqueName='pic.png' width='2' height='3' /><asset type='audio' uniqueName='effect.wav' />"
                + "<asset type='sequence' uniqueName='seq'><frame uniqueName='pic.png' width='1' height='1' /><frame uniqueName='gone.png' width='1' height='1' /></asset>"
                + "<asset type='text' uniqueName='title' /></importAssets>");
            var manager = new AssetManager();
            manager.Load(document.DocumentElement);
            // The path and format are set before manager.Load(), which reads the files; the
            // asserts before it use only what the XML gave.
            AssetLoader.ResourcePath = PlayerScene.EpisodePath + "Resources/";
            AssetLoader.Format = AssetLoader.ImageFormat.BITMAP;

            Assert.Equal(new Vector2(2, 3), manager["pic.png"].Resolution);
            Assert.IsType<AssetAudio>(manager["effect.wav"]);
            Assert.Equal(new[] { "pic.png", "gone.png" }, ((AssetSequence)manager["seq"]).Data.Select(var => var.Title));
            // The text entry is not kept, so looking it up gives null; the sequence keeps
            // "gone.png" as a frame title even though no such file exists.
            Assert.Null(manager["title"]);
            Assert.False(manager.Loaded);

            manager.Load();
            // Two frames are enough for the loads started by Load to finish and for Loaded to turn
            // true.
            scene.Frames(2);
            Assert.True(manager.Loaded);
            Assert.Equal("pic.png", ((AssetTexture)manager["pic.png"]).Data.name);
            // Unload resets Loaded but keeps the entries; only Clear removes them, after which
            // lookups give null.
            manager.Unload();
            Assert.False(manager.Loaded);
            manager.Clear();
            Assert.Null(manager["pic.png"]);
        }
    }
}
