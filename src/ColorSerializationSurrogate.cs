/*
 * Lets formatters that accept surrogates store a Color as four named floats: r, g, b and a.
 */
using System.Runtime.Serialization;
using UnityEngine;

internal sealed class ColorSerializationSurrogate : ISerializationSurrogate
{
	public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
	{
		Color color = (Color)obj;
		info.AddValue("r", color.r);
		info.AddValue("g", color.g);
		info.AddValue("b", color.b);
		info.AddValue("a", color.a);
	}

	public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
	{
		// Fills a copy of the unboxed struct, so the result is in the returned value and not in
		// obj; the four keys must match those in GetObjectData.
		Color color = (Color)obj;
		color.r = (float)info.GetValue("r", typeof(float));
		color.g = (float)info.GetValue("g", typeof(float));
		color.b = (float)info.GetValue("b", typeof(float));
		color.a = (float)info.GetValue("a", typeof(float));
		return color;
	}
}
