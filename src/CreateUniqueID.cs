/*
 * Builds identifiers from fresh GUIDs: a long from the first eight GUID bytes, or a hex string
 * from the product of the bytes each plus one, minus the current tick count.
 */
using System;

public class CreateUniqueID
{
    public CreateUniqueID()
    { }

    public static long NumUniqueId()
    {
        byte[] buffer = Guid.NewGuid().ToByteArray();
        return BitConverter.ToInt64(buffer, 0);
    }

    public static string StrUniqueId()
    {
            long i = 1;
            foreach (byte b in Guid.NewGuid().ToByteArray())
            {
                i *= (b + 1);
            }
            return string.Format("{0:x}", i - DateTime.Now.Ticks);
    }
}
