/*
 * Holds small shared helpers: a checkable name pair, array clearing and counter loading through
 * shared static fields, and little-endian conversion of integers and floating-point values. It
 * also holds a registry of images and an integer record. LoadImage appends images to one static
 * list, and GetImages, FindImage and IndexOfImage read that list in the order the images were
 * added. The integer conversions use BitConverter directly on little-endian hosts and otherwise
 * build or assemble the bytes with shifts.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

public sealed class CheckableItem
{
    public bool Checked { get; set; }
    public string Name { get; set; }
}

/// <summary>
/// Each LoadCounter overload writes the shared static min into the ref argument, narrowed to the
/// argument's type, and then records the written value in mink. For example, when min is 300 the
/// byte overload stores 44, because only the low 8 bits are kept.
/// </summary>
internal static class BufferHelper
{
    public static void LoadCounter(ref byte Left)
    {
        Left = (byte)min;
        mink = Left;
    }
    public static void LoadCounter(ref int Left)
    {
        Left = min;
        mink = Left;
    }
    public static void LoadCounter(ref long Left)
    {
        Left = min;
        // The long was just assigned from an int, so narrowing it back loses nothing.
        mink = (int)Left;
    }
    public static void LoadCounter(ref char Left)
    {
        Left = (char)min;
        mink = Left;
    }
    public static void ClearBuffer(System.Array Left, int Offset, int Length)
    {
        Array.Clear(Left, Offset, Length);
    }

    /// <summary>
    /// Passes the length of dimension 0, so a one-dimensional array is cleared from start to end.
    /// </summary>
    public static void ClearBuffer(System.Array Left)
    {
        ClearBuffer(Left, 0, Left.GetLength(0));
    }
    /// <summary>
    /// Both fields are volatile, so each read and write goes to the field itself rather than to a
    /// copy held by one thread.
    /// </summary>
    private static volatile int min;
    private static volatile int mink;
}

/// <summary>
/// Endianness helper: reads and writes values in little-endian byte order.
/// </summary>
internal static class EndianConverter
{
    /// <summary>
    /// Stores the least significant byte first: 0x01020304 becomes 04 03 02 01. The caller must
    /// leave four bytes of room from byteArrayIndex.
    /// </summary>
    public static void WriteInt32(int value, byte[] byteArray, int byteArrayIndex)
    {
        byteArray[byteArrayIndex] = (byte)value;
        byteArray[byteArrayIndex + 1] = (byte)(value >> 8);
        byteArray[byteArrayIndex + 2] = (byte)(value >> 16);
        byteArray[byteArrayIndex + 3] = (byte)(value >> 24);
    }
    public static void WriteInt64(long i64, byte[] byteArray, int byteArrayIndex)
    {
        byteArray[byteArrayIndex] = (byte)i64;
        byteArray[byteArrayIndex + 1] = (byte)(i64 >> 8);
        byteArray[byteArrayIndex + 2] = (byte)(i64 >> 16);
        byteArray[byteArrayIndex + 3] = (byte)(i64 >> 24);
        byteArray[byteArrayIndex + 4] = (byte)(i64 >> 32);
        byteArray[byteArrayIndex + 5] = (byte)(i64 >> 40);
        byteArray[byteArrayIndex + 6] = (byte)(i64 >> 48);
        byteArray[byteArrayIndex + 7] = (byte)(i64 >> 56);
    }
    public static byte[] ToBytes(int value)
    {
        // BitConverter already produces little-endian order on such hosts; elsewhere the bytes are
        // written by hand.
        if (BitConverter.IsLittleEndian)
            return BitConverter.GetBytes(value);
        byte[] byteArray = new byte[4];
        WriteInt32(value, byteArray, 0);
        return byteArray;
    }
    public static byte[] ToBytes(long i64)
    {
        if (BitConverter.IsLittleEndian)
            return BitConverter.GetBytes(i64);
        byte[] byteArray = new byte[8];
        WriteInt64(i64, byteArray, 0);
        return byteArray;
    }
    public static int ReadInt32(byte[] byteArray, int byteArrayIndex)
    {
        if (BitConverter.IsLittleEndian)
            return BitConverter.ToInt32(byteArray, byteArrayIndex);
        // Reassembles the bytes lowest first: 04 03 02 01 gives 0x01020304. A top byte of 0x80 or
        // more yields a negative int.
        return byteArray[byteArrayIndex] |
            (byteArray[byteArrayIndex + 1] << 8) |
            (byteArray[byteArrayIndex + 2] << 16) |
            (byteArray[byteArrayIndex + 3] << 24);
    }
    public static long ReadInt64(byte[] byteArray, int byteArrayIndex)
    {
        if (BitConverter.IsLittleEndian)
            return BitConverter.ToInt64(byteArray, byteArrayIndex);
        // Each byte is widened to long before shifting, because a shift of an int by 32 or more
        // would only use the shift count mod 32.
        return byteArray[byteArrayIndex] |
            ((long)byteArray[byteArrayIndex + 1] << 8) |
            ((long)byteArray[byteArrayIndex + 2] << 16) |
            ((long)byteArray[byteArrayIndex + 3] << 24) |
            ((long)byteArray[byteArrayIndex + 4] << 32) |
            ((long)byteArray[byteArrayIndex + 5] << 40) |
            ((long)byteArray[byteArrayIndex + 6] << 48) |
            ((long)byteArray[byteArrayIndex + 7] << 56);
    }
    public static float ReadSingle(byte[] Left, int Offset)
    {
        // The fast path needs both conditions; otherwise BinaryReader reads the value in
        // little-endian order from a read-only stream over exactly 4 bytes at Offset.
        if (BitConverter.IsLittleEndian && PlatformFlags.SingleLayoutMatches)
            return BitConverter.ToSingle(Left, Offset);

        BinaryReader reader = new BinaryReader(new System.IO.MemoryStream(Left, Offset, 4, false));
        var result = reader.ReadSingle();
        reader.Close();
        return result;
    }
    public static double ReadDouble(byte[] Left, int Offset)
    {
        if (BitConverter.IsLittleEndian && DoubleBitLayoutCheck.DoubleLayoutMatches)
            return BitConverter.ToDouble(Left, Offset);

        BinaryReader reader = new BinaryReader(new System.IO.MemoryStream(Left, Offset, 8, false));
        var result = reader.ReadDouble();
        reader.Close();
        return result;
    }
}

public sealed class ImageRegistry
{
    public ImageRegistry()
    {
    }
    /// <summary>
    /// This static list is shared by every caller, and the constructor has no effect on it.
    /// </summary>
    private static System.Collections.Generic.List<ImageContainer> arrBitpic = new System.Collections.Generic.List<ImageContainer>();

    public static void LoadImage()
    {
        LoadImage("#3-3-3-#-#-#-3##-5-#-##-##-3-##-38a-#-3-##duka");
    }
    public static bool LoadImage(string name)
    {
        bool mystate;

        try
        {
            // The path joins a shared folder value with name plus ".png". Any exception here, such
            // as a bad path or URI, is logged and makes the method return false without adding an
            // entry.
            string imgPath = System.IO.Path.Combine((string)CommonHelpers.GetSharedValue(StringTable.Get(-598064550)), name + ".png");
            // A local file is preferred; otherwise a remote URI is built from the same name.
            // Either way an entry is added, and duplicate captions are not checked.
            if (System.IO.File.Exists(imgPath))
                arrBitpic.Add(new ImageContainer()
                {
                    Caption = name,
                    WpfImage = new BitmapImage(new Uri(imgPath))
                });
            else
                arrBitpic.Add(new ImageContainer()
                {
                    Caption = name,
                    WpfImage = new BitmapImage(new Uri(string.Format("https://test.example/Bau-V/img/{0}", name + ".png"), UriKind.RelativeOrAbsolute))
                });
            mystate = true;
        }
        catch (Exception e)
        {
            FileWriter.WriteLog("BitMapList-Error: " + e.Message);
            mystate = false;
        }
        return mystate;
    }
    public static System.Collections.Generic.List<ImageContainer> GetImages()
    {
        return arrBitpic;
    }
    public static ImageContainer FindImage(string name)
    {
        // This is a linear search with ordinal string equality. It returns the first match, or
        // null when there is none.
        foreach (ImageContainer Picture in arrBitpic)
            if (Picture.Caption == name) return Picture;
        return null;
    }
    public static int IndexOfImage(string name)
    {
        // The position matches the index in GetImages, and -1 means the caption is absent.
        int n = 0;
        foreach (ImageContainer Picture in arrBitpic)
        {
            if (Picture.Caption == name) return n;
            n = n + 1;
        }
        return -1;
    }
}

/// <summary>
/// The base is given kind 3, which is the kind CopyFrom accepts.
/// </summary>
internal sealed class IntegerRecord : NonConvertibleVariant
{
    public IntegerRecord() : base(3)
    {
    }

    private int intValue;

    public int GetValue()
    {
        return intValue;
    }

    public void SetValue(int value)
    {
        intValue = value;
    }

    public override TypedValue CopyFrom(TypedValue Left)
    {
        // The flags are copied before the kind check, so a source of the wrong kind still changes
        // this record's flags before the exception is thrown.
        this.SetFlags(Left.GetFlags());
        if (Left.GetKind() == 3)
            SetValue(((IntegerRecord)Left).GetValue());
        else
            throw new ArgumentOutOfRangeException();
        return this;
    }
    /// <summary>
    /// Returns a new record with the same value and flags, leaving this record unchanged.
    /// </summary>
    public override TypedValue Clone()
    {
        IntegerRecord dc = new IntegerRecord();
        dc.SetValue(GetValue());
        dc.SetFlags(GetFlags());
        return dc;
    }
}
