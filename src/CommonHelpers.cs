/*
 * Gathers general-purpose helpers for a WPF application: key-to-label lookup, a small editable
 * label table, mask-driven string formatting and extraction, date and clock parsing and
 * formatting, simple character-shift and XOR encodings, number-to-words conversion and check-digit
 * tests. Each instance builds a 63-entry key table and a 52-entry label table in its constructor.
 * GetKeyLabel, the GetLabelValue/SetLabelValue pairs and ApplyFormatMask read those tables. Static
 * state is a lazily created name-to-object dictionary and a list of DialogContext entries shared
 * by every caller. Many literals come from StringTable.Get, so masks, separators and format
 * strings are whatever those entries hold, and a DateTime in year 1 stands for "no date" across
 * the parse and format methods.
 */
global using DataHelper = CommonHelpers;
global using LogFormatter = CommonHelpers;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

public sealed class CommonHelpers
{
    /// <summary>
    /// Process-wide store behind SetSharedValue and GetSharedValue; it stays null until the first
    /// SetSharedValue call creates it.
    /// </summary>
    static Dictionary<string, object> dic;
    /// <summary>
    /// Static list shared by all instances and all callers; AddMenuItem appends, RemoveMenuItem
    /// drops the first entry with the same owner window, and GetMenuItems hands out the live list
    /// itself.
    /// </summary>
    static List<DialogContext> menuItems = new List<DialogContext>();

    /// <summary>
    /// Set to the invariant culture in the constructor and used only by the FormatFixed overloads,
    /// so their output does not vary with the user's regional settings.
    /// </summary>
    System.Globalization.CultureInfo culture;
    /// <summary>
    /// Filled by the constructor and searched in order by GetKeyLabel; the first entry whose key
    /// matches supplies the label.
    /// </summary>
    Key_Pad[] keys;

    /// <summary>
    /// Mutable key/value pair stored in the labels array; because array elements are variables,
    /// SetLabelValue can assign labels[i].Value in place without copying the struct out and back.
    /// </summary>
    public struct LabelPair
    {
        public string Key;
        public string Value;

        public LabelPair(string key, string value)
        {
            this.Key = key; this.Value = value;
        }
    }

    /// <summary>
    /// Holds a ResourceManager passed in at construction in a readonly field; no other member is
    /// shown on it.
    /// </summary>
    public sealed class ResourceHolder
    {
        private readonly System.Resources.ResourceManager resourceManager;

        public ResourceHolder(System.Resources.ResourceManager resourceManager)
        {
            this.resourceManager = resourceManager;
        }
    }

    public static int Code101 = 101;
    public static int Code102 = 102;
    public static int Code103 = 103;
    public static int Code104 = 104;
    public static int Code105 = 105;
    public static int Code106 = 106;
    public static int Code107 = 107;
    public static int Code108 = 108;
    public static int Code109 = 109;
    public static int Code111 = 111;
    public static int Code112 = 112;
    public static int Code113 = 113;
    public static int Code114 = 114;
    public static int Code121 = 121;
    public static int Code122 = 122;

    public static int Code10000000 = 10000000;

    /// <summary>
    /// Exactly 52 entries, built by the constructor; every lookup below hard-codes 52 as the bound,
    /// so the bound and this array's length must change together.
    /// </summary>
    LabelPair[] labels;

    /// <summary>
    /// Builds the per-instance tables. Rows 0-9 (top-row digits) and 10-19 (number pad digits) use
    /// the same label entries, as do Subtract and OemMinus and Decimal and OemPeriod, so both keys
    /// of each pair produce one label. The label table then receives 52 key/value pairs, several
    /// with an empty initial value that SetLabelValue can fill later.
    /// </summary>
    public CommonHelpers()
    {
        culture = System.Globalization.CultureInfo.InvariantCulture;
        Key_Pad[] k = new Key_Pad[63];
        k[0] = new Key_Pad(); k[0].SetKey(Key.D0); k[0].SetLabel(StringTable.Get(-598183900));
        k[1] = new Key_Pad(); k[1].SetKey(Key.D1); k[1].SetLabel(StringTable.Get(-598194948));
        k[2] = new Key_Pad(); k[2].SetKey(Key.D2); k[2].SetLabel(StringTable.Get(-598183876));
        k[3] = new Key_Pad(); k[3].SetKey(Key.D3); k[3].SetLabel(StringTable.Get(-598188449));
        k[4] = new Key_Pad(); k[4].SetKey(Key.D4); k[4].SetLabel(StringTable.Get(-598189048));
        k[5] = new Key_Pad(); k[5].SetKey(Key.D5); k[5].SetLabel(StringTable.Get(-598188158));
        k[6] = new Key_Pad(); k[6].SetKey(Key.D6); k[6].SetLabel(StringTable.Get(-598176771));
        k[7] = new Key_Pad(); k[7].SetKey(Key.D7); k[7].SetLabel(StringTable.Get(-598183884));
        k[8] = new Key_Pad(); k[8].SetKey(Key.D8); k[8].SetLabel(StringTable.Get(-598183732));
        k[9] = new Key_Pad(); k[9].SetKey(Key.D9); k[9].SetLabel(StringTable.Get(-598166810));

        k[10] = new Key_Pad(); k[10].SetKey(Key.NumPad0); k[10].SetLabel(StringTable.Get(-598183900));
        k[11] = new Key_Pad(); k[11].SetKey(Key.NumPad1); k[11].SetLabel(StringTable.Get(-598194948));
        k[12] = new Key_Pad(); k[12].SetKey(Key.NumPad2); k[12].SetLabel(StringTable.Get(-598183876));
        k[13] = new Key_Pad(); k[13].SetKey(Key.NumPad3); k[13].SetLabel(StringTable.Get(-598188449));
        k[14] = new Key_Pad(); k[14].SetKey(Key.NumPad4); k[14].SetLabel(StringTable.Get(-598189048));
        k[15] = new Key_Pad(); k[15].SetKey(Key.NumPad5); k[15].SetLabel(StringTable.Get(-598188158));
        k[16] = new Key_Pad(); k[16].SetKey(Key.NumPad6); k[16].SetLabel(StringTable.Get(-598176771));
        k[17] = new Key_Pad(); k[17].SetKey(Key.NumPad7); k[17].SetLabel(StringTable.Get(-598183884));
        k[18] = new Key_Pad(); k[18].SetKey(Key.NumPad8); k[18].SetLabel(StringTable.Get(-598183732));
        k[19] = new Key_Pad(); k[19].SetKey(Key.NumPad9); k[19].SetLabel(StringTable.Get(-598166810));
        k[20] = new Key_Pad(); k[20].SetKey(Key.Decimal); k[20].SetLabel(StringTable.Get(-598184861));
        k[21] = new Key_Pad(); k[21].SetKey(Key.Divide); k[21].SetLabel(StringTable.Get(-598076012));
        k[22] = new Key_Pad(); k[22].SetKey(Key.Multiply); k[22].SetLabel(StringTable.Get(-598186282));
        k[23] = new Key_Pad(); k[23].SetKey(Key.Subtract); k[23].SetLabel(StringTable.Get(-598180956));

        k[24] = new Key_Pad(); k[24].SetKey(Key.OemMinus); k[24].SetLabel(StringTable.Get(-598180956));
        k[25] = new Key_Pad(); k[25].SetKey(Key.OemPeriod); k[25].SetLabel(StringTable.Get(-598184861));
        k[26] = new Key_Pad(); k[26].SetKey(Key.OemComma); k[26].SetLabel(StringTable.Get(-598178689));
        k[27] = new Key_Pad(); k[27].SetKey(Key.A); k[27].SetLabel(StringTable.Get(-598166877));
        k[28] = new Key_Pad(); k[28].SetKey(Key.B); k[28].SetLabel(StringTable.Get(-598166853));
        k[29] = new Key_Pad(); k[29].SetKey(Key.C); k[29].SetLabel(StringTable.Get(-598187740));
        k[30] = new Key_Pad(); k[30].SetKey(Key.D); k[30].SetLabel(StringTable.Get(-598181677));
        k[31] = new Key_Pad(); k[31].SetKey(Key.E); k[31].SetLabel(StringTable.Get(-598166861));
        k[32] = new Key_Pad(); k[32].SetKey(Key.F); k[32].SetLabel(StringTable.Get(-598156223));
        k[33] = new Key_Pad(); k[33].SetKey(Key.G); k[33].SetLabel(StringTable.Get(-598167221));
        k[34] = new Key_Pad(); k[34].SetKey(Key.H); k[34].SetLabel(StringTable.Get(-598206497));
        k[35] = new Key_Pad(); k[35].SetKey(Key.I); k[35].SetLabel(StringTable.Get(-598180542));
        k[36] = new Key_Pad(); k[36].SetKey(Key.J); k[36].SetLabel(StringTable.Get(-598167229));
        k[37] = new Key_Pad(); k[37].SetKey(Key.K); k[37].SetLabel(StringTable.Get(-598194769));
        k[38] = new Key_Pad(); k[38].SetKey(Key.L); k[38].SetLabel(StringTable.Get(-598180484));
        k[39] = new Key_Pad(); k[39].SetKey(Key.M); k[39].SetLabel(StringTable.Get(-598200993));
        k[40] = new Key_Pad(); k[40].SetKey(Key.N); k[40].SetLabel(StringTable.Get(-598201720));
        k[41] = new Key_Pad(); k[41].SetKey(Key.O); k[41].SetLabel(StringTable.Get(-598101611));
        k[42] = new Key_Pad(); k[42].SetKey(Key.P); k[42].SetLabel(StringTable.Get(-598101587));
        k[43] = new Key_Pad(); k[43].SetKey(Key.Q); k[43].SetLabel(StringTable.Get(-598101595));
        k[44] = new Key_Pad(); k[44].SetKey(Key.R); k[44].SetLabel(StringTable.Get(-598075988));
        k[45] = new Key_Pad(); k[45].SetKey(Key.S); k[45].SetLabel(StringTable.Get(-598162555));
        k[46] = new Key_Pad(); k[46].SetKey(Key.T); k[46].SetLabel(StringTable.Get(-598180119));
        k[47] = new Key_Pad(); k[47].SetKey(Key.U); k[47].SetLabel(StringTable.Get(-598162014));
        k[48] = new Key_Pad(); k[48].SetKey(Key.V); k[48].SetLabel(StringTable.Get(-598194793));
        k[49] = new Key_Pad(); k[49].SetKey(Key.W); k[49].SetLabel(StringTable.Get(-598075996));
        k[50] = new Key_Pad(); k[50].SetKey(Key.X); k[50].SetLabel(StringTable.Get(-598163151));
        k[51] = new Key_Pad(); k[51].SetKey(Key.Y); k[51].SetLabel(StringTable.Get(-598116293));
        k[52] = new Key_Pad(); k[52].SetKey(Key.Z); k[52].SetLabel(StringTable.Get(-598116797));
        k[53] = new Key_Pad(); k[53].SetKey(Key.Add); k[53].SetLabel(StringTable.Get(-598197790));
        k[54] = new Key_Pad(); k[54].SetKey(Key.Oem3); k[54].SetLabel(StringTable.Get(-598075972));
        k[55] = new Key_Pad(); k[55].SetKey(Key.Oem2); k[55].SetLabel(StringTable.Get(-598075980));
        k[56] = new Key_Pad(); k[56].SetKey(Key.OemPlus); k[56].SetLabel(StringTable.Get(-598076340));
        k[57] = new Key_Pad(); k[57].SetKey(Key.Oem4); k[57].SetLabel(StringTable.Get(-598076348));
        k[58] = new Key_Pad(); k[58].SetKey(Key.Oem6); k[58].SetLabel(StringTable.Get(-598076321));
        k[59] = new Key_Pad(); k[59].SetKey(Key.Oem1); k[59].SetLabel(StringTable.Get(-598175089));
        k[60] = new Key_Pad(); k[60].SetKey(Key.Oem7); k[60].SetLabel(StringTable.Get(-598076329));
        k[61] = new Key_Pad(); k[61].SetKey(Key.Oem5); k[61].SetLabel(StringTable.Get(-598076305));
        k[62] = new Key_Pad(); k[62].SetKey(Key.Oem102); k[62].SetLabel(StringTable.Get(-598076314));

        // Assigned only after all 63 slots are filled, so GetKeyLabel never sees a null entry from
        // this constructor.
        keys = k;
        labels = new LabelPair[]
        {
            new LabelPair(StringTable.Get(-598076290), StringTable.Get(-598189048)), new LabelPair(StringTable.Get(-598076416), StringTable.Get(-598076393)),
            new LabelPair(StringTable.Get(-598076378), string.Empty), new LabelPair(StringTable.Get(-598076361), StringTable.Get(-598172415)),
            new LabelPair(StringTable.Get(-598076218), StringTable.Get(-598183900)), new LabelPair(StringTable.Get(-598076181), StringTable.Get(-598183900)),
            new LabelPair(StringTable.Get(-598076163), StringTable.Get(-598076287)), new LabelPair(StringTable.Get(-598076248), StringTable.Get(-598076228)),
            new LabelPair(StringTable.Get(-598076601), StringTable.Get(-598194948)), new LabelPair(StringTable.Get(-598180885), string.Empty),
            new LabelPair(StringTable.Get(-598188806), string.Empty), new LabelPair(StringTable.Get(-598192124), string.Empty),
            new LabelPair(StringTable.Get(-598192009), string.Empty), new LabelPair(StringTable.Get(-598076567), string.Empty),
            new LabelPair(StringTable.Get(-598076549), string.Empty), new LabelPair(StringTable.Get(-598205312), string.Empty),
            new LabelPair(StringTable.Get(-598076659), string.Empty), new LabelPair(StringTable.Get(-598076642), StringTable.Get(-598076635)),
            new LabelPair(StringTable.Get(-598076610), StringTable.Get(-598099379)), new LabelPair(StringTable.Get(-598076477), StringTable.Get(-598099379)),
            new LabelPair(StringTable.Get(-598076460), StringTable.Get(-598184861)), new LabelPair(StringTable.Get(-598076421), StringTable.Get(-598178689)),
            new LabelPair(StringTable.Get(-598076532), StringTable.Get(-598194948)), new LabelPair(StringTable.Get(-598076528), StringTable.Get(-598194948)),
            new LabelPair(StringTable.Get(-598076507), StringTable.Get(-598057568)), new LabelPair(StringTable.Get(-598076490), StringTable.Get(-598185155)),
            new LabelPair(StringTable.Get(-598130671), string.Empty), new LabelPair(StringTable.Get(-598076847), string.Empty),
            new LabelPair(StringTable.Get(-598123722), string.Empty), new LabelPair(StringTable.Get(-598162058), string.Empty),
            new LabelPair(StringTable.Get(-598130766), string.Empty), new LabelPair(StringTable.Get(-598076820), StringTable.Get(-598076810)),
            new LabelPair(StringTable.Get(-598076928), StringTable.Get(-598076883)), new LabelPair(StringTable.Get(-598076889), StringTable.Get(-598076733)),
            new LabelPair(StringTable.Get(-598076707), StringTable.Get(-598150740)), new LabelPair(StringTable.Get(-598076680), StringTable.Get(-598076883)),
            new LabelPair(StringTable.Get(-598076798), StringTable.Get(-598076883)), new LabelPair(StringTable.Get(-598076753), StringTable.Get(-598076883)),
            new LabelPair(StringTable.Get(-598077109), StringTable.Get(-598077098)), new LabelPair(StringTable.Get(-598077085), StringTable.Get(-598194948)),
            new LabelPair(StringTable.Get(-598077065), StringTable.Get(-598077160)), new LabelPair(StringTable.Get(-598077143), StringTable.Get(-598077131)),
            new LabelPair(StringTable.Get(-598076977), StringTable.Get(-598076952)), new LabelPair(StringTable.Get(-598076956), StringTable.Get(-598077045)),
            new LabelPair(StringTable.Get(-598077027), StringTable.Get(-598077023)), new LabelPair(StringTable.Get(-598076998), StringTable.Get(-598073874)),
            new LabelPair(StringTable.Get(-598077361), StringTable.Get(-598073874)), new LabelPair(StringTable.Get(-598077356), StringTable.Get(-598077316)),
            new LabelPair(StringTable.Get(-598077431), StringTable.Get(-598077409)), new LabelPair(StringTable.Get(-598077397), StringTable.Get(-598073874)),
            new LabelPair(StringTable.Get(-598077391), StringTable.Get(-598077241)), new LabelPair(StringTable.Get(-598077231), StringTable.Get(-598077131))
        };
    }

    /// <summary>
    /// Walks backward to the last character that is not '0' and cuts everything after it. For
    /// example, "12.500" becomes "12.5" and "1200" becomes "12". A string made only of zeros, or an
    /// empty string, yields an empty string.
    /// </summary>
    public string TrimTrailingZeros(string value)
    {
        for (int i = value.Length - 1; i >= 0; i--)
        {
            if (value[i] != '0')
            {
                // i + 1 is at most value.Length here, so the Substring branch is the one taken.
                if ((i + 1) <= value.Length)
                {
                    return value.Substring(0, i + 1);
                }
                else
                {
                    return value;
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Uses the current culture's month names; DateTimeFormat.GetMonthName accepts 1 to 13 and
    /// throws outside that range.
    /// </summary>
    public string GetMonthName(int value)
    {
        return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(value);
    }

    /// <summary>
    /// Indexes 0-51 return the stored value and any larger index returns an empty string; a
    /// negative index reaches the array and throws.
    /// </summary>
    public string GetLabelValue(int index)
    {
        return index < 52 ? labels[index].Value : string.Empty;
    }

    /// <summary>
    /// Linear search with an ordinal-style CompareTo on the keys; the first equal key wins and an
    /// unknown key gives an empty string.
    /// </summary>
    public string GetLabelValue(string key)
    {
        for (int i = 0; i < 52; i++)
        {
            if (labels[i].Key.CompareTo(key) == 0) { return labels[i].Value; }
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the previous value and replaces it only when the new value is non-empty. For
    /// example, SetLabelValue(3, "") returns the current value and leaves it unchanged, so this
    /// method can also serve as a read. value must not be null, since its Length is read.
    /// </summary>
    public string SetLabelValue(int index, string value)
    {
        if (index < 52)
        {
            string buf = labels[index].Value; if (value.Length != 0) { labels[index].Value = value; } return buf;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Same contract as the index overload: returns the old value for the first matching key,
    /// writes only a non-empty value, and returns an empty string with no write when no key
    /// matches.
    /// </summary>
    public string SetLabelValue(string key, string value)
    {
        for (int i = 0; i < 52; i++)
        {
            if (labels[i].Key.CompareTo(key) == 0)
            {
                string buf = labels[i].Value; if (value.Length != 0) { labels[i].Value = value; } return buf;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Keeps every character except '-', '.', '_' and '/'. For example, "12-34.56/7" becomes
    /// "1234567". Other separators such as spaces pass through.
    /// </summary>
    public string StripSeparators(string ssn)
    {
        string buf = string.Empty;

        for (int i = 0; i < ssn.Length; i++)
        {
            if (ssn[i] != '-' && ssn[i] != '.' && ssn[i] != '_' && ssn[i] != '/') { buf += ssn[i].ToString(); }
        }
        return buf;
    }

    /// <summary>
    /// Gives the label of the first table entry for this key. The label is lowercased unless either
    /// Shift key is down at the moment of the call, so the result depends on live keyboard state.
    /// Keys not in the table give an empty string.
    /// </summary>
    public string GetKeyLabel(Key key)
    {
        foreach (Key_Pad item in keys)
        {
            if (item.GetKey() == key)
            {
                if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift)) { return item.GetLabel().ToLower(); }
                else { return item.GetLabel(); }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Relies on WPF's Key enum placing D0-D9 and NumPad0-NumPad9 as two contiguous ascending runs,
    /// so each range test covers exactly ten keys.
    /// </summary>
    public bool IsDigitKey(Key key)
    {
        if ((int)key >= (int)Key.D0 && (int)key <= (int)Key.D9) { return true; }
        if ((int)key >= (int)Key.NumPad0 && (int)key <= (int)Key.NumPad9) { return true; }
        return false;
    }

    /// <summary>
    /// Only ASCII '0'-'9' count; other Unicode digits return false.
    /// </summary>
    public bool IsDigitChar(char value)
    {
        if (value >= '0' && value <= '9') { return true; }
        return false;
    }

    /// <summary>
    /// Creates the dictionary on first use, then inserts or overwrites, so a repeated name keeps
    /// only the latest object. Keys compare with the default ordinal, case-sensitive string
    /// comparer.
    /// </summary>
    public static void SetSharedValue(string name, object obj)
    {
        if (dic == null) { dic = new Dictionary<string, object>(); }

        if (dic.ContainsKey(name)) { dic[name] = obj; }
        else { dic.Add(name, obj); }
    }

    /// <summary>
    /// Returns null both for a missing name and before any value was ever set, so a stored null
    /// cannot be told apart from an absent entry.
    /// </summary>
    public static object GetSharedValue(string name)
    {
        if (dic != null)
        {
            if (dic.ContainsKey(name)) { return dic[name]; }
            else { return null; }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Appends without checking for duplicates; the same DialogContext can appear more than once.
    /// </summary>
    public static void AddMenuItem(DialogContext work)
    {
        menuItems.Add(work);
    }

    /// <summary>
    /// Builds a DialogContext from a title, description and owner window and appends it, so
    /// RemoveMenuItem can later find it by that window.
    /// </summary>
    public static void AddMenuItem(string name, string desc, System.Windows.Window win)
    {
        DialogContext item = new DialogContext();
        item.SetTitle(name);
        item.Desc = desc;
        item.SetOwnerWindow(win);
        menuItems.Add(item);
    }

    /// <summary>
    /// Matches entries by reference equality of their owner windows, not by the DialogContext
    /// passed in, and removes only the first match.
    /// </summary>
    public static void RemoveMenuItem(DialogContext work)
    {
        foreach (DialogContext item in menuItems)
        {
            if ((object)item.GetOwnerWindow() == (object)work.GetOwnerWindow())
            {
                menuItems.Remove(item);
                // Leaving the loop right after Remove is required; continuing a foreach over a
                // List that was just modified throws InvalidOperationException on the next step.
                break;
            }
        }
    }

    /// <summary>
    /// Returns the shared list itself, so callers that add or remove through it change what every
    /// other caller sees.
    /// </summary>
    public static List<DialogContext> GetMenuItems()
    {
        return menuItems;
    }

    /// <summary>
    /// Maps DayOfWeek, where Sunday is 0 and Monday is 1, to a week that starts on Monday. Monday
    /// gives 0, Saturday gives 5 and Sunday gives 6.
    /// </summary>
    public int GetMondayBasedDayIndex(DateTime date)
    {
        int day;

        if (date.DayOfWeek == DayOfWeek.Sunday)
        {
            day = 6;
        }
        else
        {
            day = (int)(date.DayOfWeek) - 1;
        }

        return day;
    }

    /// <summary>
    /// True only when the string contains both of the first two table strings and does not contain
    /// the third; all three are plain substring tests.
    /// </summary>
    public bool ContainsRequiredParts(string str)
    {
        return str.Contains(StringTable.Get(-598184861)) && str.Contains(StringTable.Get(-598095128)) && !str.Contains(StringTable.Get(-598193052));
    }

    /// <summary>
    /// Pads the input to eight characters with a table string, then shifts each of the first eight
    /// characters up by the matching offset in idx. For example, "A" (65) in position 0 becomes "C"
    /// (67). Characters past the eighth are dropped. If the padding entry is longer than one
    /// character, the padded string can exceed eight characters, but only eight are read.
    /// </summary>
    public static string EncodeEightChars(string str)
    {
        int sum;
        string buf;
        int[] idx = new int[] { 2, 1, 3, 5, 4, 8, 7, 6 };

        for (sum = str.Length; sum < 8; sum++)
        {
            str += StringTable.Get(-598193052);
        }

        buf = string.Empty;
        for (sum = 0; sum < 8; sum++)
        {
            int code = str[sum];
            code += idx[sum];
            buf += ((char)code).ToString();
        }

        return buf;
    }

    /// <summary>
    /// Reverses EncodeEightChars by subtracting the same offsets from the first eight characters,
    /// then trims leading and trailing whitespace. Input shorter than eight characters throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static string DecodeEightChars(string str)
    {
        int[] idx = new int[] { 2, 1, 3, 5, 4, 8, 7, 6 };

        string buf = string.Empty;
        for (int sum = 0; sum < 8; sum++)
        {
            int code = str[sum];
            code -= idx[sum];
            buf += ((char)code).ToString();
        }

        buf = buf.Trim();

        return buf;
    }

    /// <summary>
    /// XORs the caller's buffer in place, cycling through the password from its start each time the
    /// key runs out, then decodes the result as UTF-8. A null or empty password leaves the bytes
    /// unchanged and only decodes them.
    /// </summary>
    public static string XorBytesWithKey(byte[] buf, string password)
    {
        if (password != null && password != string.Empty)
        {
            byte[] xorpw = Encoding.Default.GetBytes(password);
            int pos = 0;

            while (pos < buf.Length)
            {
                for (int i = 0; pos < buf.Length && i < xorpw.Length; pos++, i++)
                {
                    // The cast keeps only the low eight bits of each password character, so
                    // characters above 255 contribute only those bits.
                    buf[pos] ^= (byte)password[i];
                }
            }
        }

        return Encoding.UTF8.GetString(buf);
    }

    /// <summary>
    /// Sums the bytes as signed values, so bytes 128-255 count as negative, then adds 12345 and
    /// multiplies by 125. For example, "A" gives (65 + 12345) * 125 = 1551250. Encoding.Default
    /// differs between .NET Framework (ANSI code page) and .NET Core (UTF-8), so non-ASCII input
    /// can give different sums there. Large totals wrap in the default unchecked context.
    /// </summary>
    public static string ComputeChecksum(string value)
    {
        int sum = 0;
        var bytes = Encoding.Default.GetBytes(value);
        var signedBytes = new sbyte[bytes.Length];
        Buffer.BlockCopy(bytes, 0, signedBytes, 0, bytes.Length);
        foreach (var b in signedBytes)
        {
            sum += b;
        }
        sum += 12345;
        sum *= 125;

        return sum.ToString();
    }

    /// <summary>
    /// Builds an eight-character code. Positions 0, 1, 3, 4 and 6 are random picks from a table
    /// string, and positions 2, 5 and 7 encode the current minute + 65, hour + 65 and second + 60.
    /// For example, at 10:05:30 those three are 'F', 'K' and 'Z'. A new Random is created per call,
    /// so calls in quick succession on .NET Framework can share a seed.
    /// </summary>
    public static string GenerateRandomCode()
    {
        string chars = StringTable.Get(-598077210);
        DateTime dt = DateTime.Now;
        Random rnd = new Random();
        return string.Empty + chars[rnd.Next(chars.Length)].ToString() + chars[rnd.Next(chars.Length)].ToString() +
                                Convert.ToChar(dt.Minute + 65).ToString() + chars[rnd.Next(chars.Length)].ToString() +
                                chars[rnd.Next(chars.Length)].ToString() + Convert.ToChar(dt.Hour + 65).ToString() +
                                chars[rnd.Next(chars.Length)].ToString() + Convert.ToChar(dt.Second + 60).ToString();
    }

    /// <summary>
    /// Wraps key in a start-tag and an end-tag format from the table, finds the first occurrence of
    /// each, and returns the text strictly between them. It gives an empty string if either tag is
    /// missing, if the end tag is found before the start tag, or if nothing lies between. Only
    /// first occurrences are used, so an end tag that appears before the start tag hides any later,
    /// properly ordered pair.
    /// </summary>
    public static string ExtractBetweenMarkers(string data, string key)
    {
        int s, e;
        string stag = string.Format(StringTable.Get(-598077297), key);
        string etag = string.Format(StringTable.Get(-598077285), key);

        s = data.IndexOf(stag);
        e = data.IndexOf(etag);

        string buf = string.Empty;
        if (s >= 0 && e >= 0 && e > s)
        {
            s += stag.Length;
            if ((e - s) > 0 && (e - s) < data.Length)
            {
                buf = data.Substring(s, e - s);
            }
        }

        return buf;
    }

    public static string GetMachineName()
    {
        return System.Environment.MachineName;
    }

    /// <summary>
    /// Casts each character to a byte, keeping only its low eight bits, and appends 255 minus that
    /// value, formatted with a table format string, with no separator between entries. An empty
    /// string gives an empty string.
    /// </summary>
    public static string InvertCharCodes(string value)
    {
        string buf = string.Empty;

        if (value.Length > 0)
        {
            foreach (char c in value)
            {
                byte b; b = (byte)c; buf += (255 - b).ToString(StringTable.Get(-598077290));
            }
        }
        return buf;
    }
    /// <summary>
    /// Byte-array form of InvertCharCodes: each byte b is written as 255 - b with the same table
    /// format, concatenated without separators.
    /// </summary>
    public static string InvertByteCodes(byte[] value)
    {
        string buf = string.Empty;

        if (value.Length > 0)
        {
            foreach (byte b in value)
            {
                buf += (255 - b).ToString(StringTable.Get(-598077290));
            }
        }
        return buf;
    }
    /// <summary>
    /// Reads the string as hex pairs, inverts each byte as 255 - value and appends it in decimal
    /// with no padding or separator. For example, "0F" is 15 and becomes "240", and "FF00" becomes
    /// "0255". A trailing unpaired character is ignored.
    /// </summary>
    public string HexToInvertedDecimal(string value)
    {
        string buf = string.Empty;

        if (value.Length > 0)
        {
            for (int i = 0; i + 1 < value.Length; i += 2)
            {
                buf += (255 - (16 * GetHexDigitValue(value[i]) + GetHexDigitValue(value[i + 1]))).ToString();
            }
        }
        return buf;
    }
    /// <summary>
    /// Returns 0-15 for hex digits in either case and -1 for anything else; callers that do
    /// arithmetic on the result get shifted values for non-hex input.
    /// </summary>
    public int GetHexDigitValue(char c)
    {
        if (c >= '0' && c <= '9') { return c - '0'; }
        else if (c >= 'A' && c <= 'F') { return 10 + c - 'A'; }
        else if (c >= 'a' && c <= 'f') { return 10 + c - 'a'; }
        else { return -1; }
    }

    /// <summary>
    /// Runs the extract side of ApplyFormatMask (tobuf true) with a table mask to keep only number
    /// characters, then replaces a table separator string with the current culture's
    /// NumberDecimalSeparator.
    /// </summary>
    public string LocalizeDecimalSeparator(string str)
    {
        string buf = string.Empty;
        ApplyFormatMask(ref buf, str, StringTable.Get(-598082396), true);
        return buf.Replace(StringTable.Get(-598184861), System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
    }

    public bool IsAllSpaces(string str)
    {
        int pos = 0;

        for (pos = 0; pos < str.Length; pos++)
        {
            if (str[pos] != ' ') { return false; }
        }
        return true;
    }

    public bool IsZero(int value)
    {
        return value == 0 ? true : false;
    }

    public bool IsZero(long value)
    {
        return value == 0 ? true : false;
    }

    bool IsZero(double value)
    {
        return value == 0 ? true : false;
    }

    /// <summary>
    /// Builds a numeric format string from a table prefix plus decimalPlaces, formats with the
    /// invariant culture held in culture, then deletes every occurrence of a second table string
    /// from the result.
    /// </summary>
    public string FormatFixed(double value, int decimalPlaces)
    {
        return value.ToString(StringTable.Get(-598156223) + decimalPlaces.ToString(), culture).Replace(StringTable.Get(-598178689), string.Empty);
    }
    /// <summary>
    /// Integer overload of FormatFixed with the same format-then-delete steps.
    /// </summary>
    public string FormatFixed(int value, int decimalPlaces)
    {
        return value.ToString(StringTable.Get(-598156223) + decimalPlaces.ToString(), culture).Replace(StringTable.Get(-598178689), string.Empty);
    }

    /// <summary>
    /// Either renders src for display under mask dst (tobuf false) or extracts raw input from src
    /// (tobuf true). The mask's first two or three characters, compared against table strings,
    /// choose the branch, and buf always receives the same string that is returned. A null src is
    /// treated as empty. When no branch matches, the result is an empty string.
    /// </summary>
    public string ApplyFormatMask(ref string buf, string src, string dst, bool tobuf)
    {
        if (src == null) src = string.Empty;
        buf = string.Empty;
        if (!tobuf)
        {
            // Flag branch: a leading '1', 'I', 'T', 'i' or 't' in src maps to one table string and
            // anything else, including an empty src, to another.
            if (dst.Length >= 2 && dst.Substring(0, 2).CompareTo(StringTable.Get(-598058740)) == 0)
            {
                char ch = src.Length > 0 ? src[0] : '\0';
                switch (ch)
                {
                    case ('1'):
                    case ('I'):
                    case ('T'):
                    case ('i'):
                    case ('t'):
                        buf = StringTable.Get(-598180542);
                        break;

                    default:
                        buf = StringTable.Get(-598201720);
                        break;
                }
                return buf;
            }
            else if (dst.Length >= 2 && dst.Substring(0, 2).CompareTo(StringTable.Get(-598181653)) == 0)
            {
                // Date branch: the pattern comes from the label table. Each 'Y' takes the next
                // character of src from index 0, each 'M' from index 4 and each 'D' from index 6,
                // and any other pattern character is copied as-is. For example, pattern
                // "YYYY/MM/DD" lays out src characters 0-3, 4-5 and 6-7 around the slashes, so src
                // is expected as eight packed digits. Once src runs out, a placeholder letter adds
                // nothing.
                string fmt = GetLabelValue(StringTable.Get(-598076416));
                int yearPos = 0, monPos = 4, dayPos = 6;
                buf = string.Empty;

                for (int j = 0; j < fmt.Length; j++)
                {
                    char ch = fmt[j];
                    switch (ch)
                    {
                        case 'M':
                            if (src.Length > monPos) { buf += src[monPos++].ToString(); }
                            break;

                        case 'D':
                            if (src.Length > dayPos) { buf += src[dayPos++].ToString(); }
                            break;

                        default:
                            if (ch == 'Y')
                            {
                                if (src.Length > yearPos) { buf += src[yearPos++].ToString(); }
                            }
                            else
                            {
                                if (fmt.Length > j) { buf += fmt[j].ToString(); }
                            }
                            break;
                    }
                }
                return buf;
            }
            else if (dst.Length >= 3 && dst.Substring(0, 3).CompareTo(StringTable.Get(-598077279)) == 0)
            {
                // Numeric branch: the number of decimals is the count of characters after the
                // first table separator in dst, and the field width is dst.Length - 3. For
                // example, a 10-character mask with two characters after the separator gives two
                // decimals and width 7. A result longer than the width becomes a table marker
                // padded with '*' to that width.
                int idot = dst.IndexOf(StringTable.Get(-598184861));
                int dlen = 0;
                if (idot >= 0)
                { dlen = dst.Length - idot - 1; }

                string fmt = StringTable.Get(-598201720) + dlen.ToString();
                // A src equal to this table string is passed through untouched instead of being
                // parsed as a number.
                if (src != StringTable.Get(-598180956))
                {
                    double val = ParseLocaleDouble(src);
                    buf = val.ToString(fmt, System.Globalization.CultureInfo.InvariantCulture).Trim();
                    if (buf.Length > (dst.Length - 3))
                    {
                        buf = StringTable.Get(-598186282).ToString().PadRight(dst.Length - 3, '*');
                    }
                }
                else
                {
                    buf = src;
                }

                return buf;
            }
            else if (dst.Length >= 2 && dst.Substring(0, 2).CompareTo(StringTable.Get(-598057838)) == 0)
            {
                // Text branch: after the two-character prefix, characters up to the first space
                // give the field length from their digits, and a '!' there turns on uppercasing.
                // Whatever follows the space is a per-character template. With no digits before
                // the space, int.Parse throws.
                if (dst.Length < 3)
                {
                    buf = src;
                    return buf;
                }

                string ch = string.Empty;
                bool uc = false;
                int pos = 2;

                while (pos < dst.Length && dst[pos] != ' ')
                {
                    if (IsDigitChar2(dst[pos])) { ch += dst[pos].ToString(); }
                    if (dst[pos] == '!') { uc = true; }
                    pos++;
                }
                if (uc) { src = src.ToUpper(); }
                int len = int.Parse(ch);
                string src2;

                if (pos + 1 < dst.Length) { src2 = dst.Substring(pos + 1); }
                else { src2 = string.Empty; }

                if (src2.Length != 0)
                {
                    buf = string.Empty;
                    int i, j;

                    // Walks src and the template together and stops at the field length or when
                    // either runs out. Positions that fail their class test append a table filler
                    // string instead of the character.
                    for (i = 0, j = 0; i < len && (i < src.Length && j < src2.Length); i++, j++)
                    {
                        char ch2 = src2[j];
                        switch (ch2)
                        {
                            case 'A':
                                if (src[i] < '0' || src[i] > '9') { buf += src[i].ToString(); }
                                else { buf = buf + StringTable.Get(-598184861); }
                                break;

                            case 'N':
                                // Passes ASCII upper- and lowercase letters and digits, plus any
                                // character found in label values 6 and 7, so those two table
                                // entries extend the accepted set.
                                bool isdig = src[i] >= 'A' && src[i] <= 'Z';
                                bool iscap = src[i] >= 'a' && src[i] <= 'z';
                                bool islow = src[i] >= '0' && src[i] <= '9';
                                bool iskor = GetLabelValue(6).IndexOf(src[i]) != -1;
                                bool iseng = GetLabelValue(7).IndexOf(src[i]) != -1;

                                if (isdig || iscap || islow || iskor || iseng) { buf += src[i].ToString(); }
                                else { buf = buf + StringTable.Get(-598184861); }
                                break;

                            case 'X':
                                buf += src[i].ToString();
                                break;

                            case 'L':
                                ch = src[i].ToString();
                                switch (ch)
                                {
                                    case ("1"):
                                    case ("I"):
                                    case ("T"):
                                    case ("i"):
                                    case ("t"):
                                        buf = buf + StringTable.Get(-598180542);
                                        break;

                                    default:
                                        buf = buf + StringTable.Get(-598201720);
                                        break;
                                }
                                break;

                            case '9':
                                if (IsDigitChar2(src[i]) || src[i] == '-')
                                {
                                    buf += src[i].ToString();
                                }
                                else
                                {
                                    buf = buf + StringTable.Get(-598184861);
                                }
                                break;

                            case '#':
                                if (IsDigitChar2(src[i]) || src[i] == '-' || src[i] == ' ')
                                {
                                    buf += src[i].ToString();
                                }
                                else
                                {
                                    buf = buf + StringTable.Get(-598184861);
                                }
                                break;

                            // Template literals are inserted as-is; the i-- undoes the loop's i++,
                            // so the same src character is used again at the next template
                            // position. For example, template "99-99" with src "1234" gives
                            // "12-34".
                            case ',':
                            case '-':
                            case '.':
                                buf += src2[j].ToString();
                                i--;
                                break;

                            case '!':
                                buf += src[i].ToString().ToUpper();
                                break;

                            default:
                                buf += src[i].ToString();
                                break;
                        }
                    }
                    // Appends src characters whose index falls between the template length and the
                    // field length, then pads with a table string until buf reaches the field
                    // length. The index here counts template positions, not consumed src
                    // characters.
                    for (j = src2.Length; j < len; j++)
                    {
                        if (j < src.Length) { buf += src[j].ToString(); }
                    }
                    for (i = buf.Length; i < len; i++) { buf = buf + StringTable.Get(-598193052); }

                    return buf;
                }
                else
                {
                    // No template: src is cut to the field length or padded to it with a table
                    // string. For example, a field length of 5 turns "abcdefg" into "abcde".
                    if (src.Length >= len)
                    {
                        buf = src.Substring(0, len); return buf;
                    }
                    buf = src;
                    for (int i = buf.Length; i < len; i++) { buf = buf + StringTable.Get(-598193052); }
                    return buf;
                }
            }
        }
        else
        {
            // Extract side. Here dst.Substring(0, 2) runs without a length check, so a mask
            // shorter than two characters throws.
            if (dst.Substring(0, 2).CompareTo(StringTable.Get(-598082396)) == 0)
            {
                buf = string.Empty;
                // Number extraction keeps digits and the first character of label value 20, and
                // keeps '-' only while nothing has been kept yet. With '.' as that character,
                // "-1,234.5" gives "-1234.5" and "12-3" gives "123". An empty label value 20
                // throws here.
                char decsep = GetLabelValue(20)[0];
                int Parsing_Format = 0, cnt = 0;

                while (Parsing_Format < src.Length)
                {
                    if ((cnt == 0 && src[Parsing_Format] == '-') || IsDigitChar2(src[Parsing_Format]) || src[Parsing_Format] == decsep)
                    {
                        buf += src[Parsing_Format].ToString(); cnt++;
                    }
                    Parsing_Format++;
                }
                return buf;
            }
            else if (dst.Substring(0, 2).CompareTo(StringTable.Get(-598181653)) == 0)
            {
                // Date extraction keeps only ASCII digits and caps the result at eight. For
                // example, a value typed as "YYYY-MM-DD" becomes the eight packed digits that the
                // display branch above expects.
                buf = string.Empty;
                int i = 0, cnt = 0;

                while (i < src.Length)
                {
                    if (IsDigitChar2(src[i])) { buf += src[i].ToString(); cnt++; }
                    i++;
                }
                if (buf.Length > 8) { buf = buf.Substring(0, 8); }
                return buf;
            }
            else if (dst.Substring(0, 2).CompareTo(StringTable.Get(-598057838)) == 0)
            {
                buf = src;
                return buf;
            }
        }
        return buf;
    }

    /// <summary>
    /// Same test as IsDigitChar: ASCII '0'-'9' only.
    /// </summary>
    public bool IsDigitChar2(char ch)
    {
        if (ch >= '0' && ch <= '9') { return true; }
        return false;
    }
    /// <summary>
    /// Treats the array as null-terminated text: the search stops at the first '\0' or at the array
    /// end, and returns -1 if ch is not found before that.
    /// </summary>
    public int IndexOfChar(char ch, char[] str)
    {
        for (int i = 0; i < str.Length && str[i] != '\0'; i++)
        {
            if (str[i] == ch) { return i; }
        }
        return -1;
    }

    /// <summary>
    /// Copies characters up to the first '\0' or the array end, so anything after an embedded
    /// terminator is dropped.
    /// </summary>
    public string CharsToString(char[] str)
    {
        string buf = string.Empty;

        for (int i = 0; i < str.Length && str[i] != '\0'; i++)
        {
            buf += str[i].ToString();
        }
        return buf;
    }

    /// <summary>
    /// Drops the first and last characters when both are a single or double quote; the two need not
    /// match, so "'abc\"" becomes abc. Strings shorter than two characters are left unchanged.
    /// </summary>
    public void StripQuotes(ref string ary)
    {
        int pos = ary.Length - 1;
        if (pos > 0)
        {
            if (ary[pos] == '\"' || ary[pos] == '\'')
            {
                if (ary[0] == '\"' || ary[0] == '\'')
                {
                    ary = ary.Substring(1, ary.Length - 2);
                }
            }
        }
    }

    /// <summary>
    /// IsChecked is nullable, so the indeterminate (null) state maps to the same table string as
    /// unchecked.
    /// </summary>
    public string CheckBoxToFlag(System.Windows.Controls.CheckBox checkBox)
    {
        return checkBox.IsChecked != true ? StringTable.Get(-598201720) : StringTable.Get(-598180542);
    }

    /// <summary>
    /// Ensures a fixed subfolder under the user's temp directory exists and returns a path in it
    /// with a random name. Path.GetRandomFileName only makes a name, so no file exists until the
    /// caller creates one.
    /// </summary>
    public string CreateTempFilePath()
    {
        string tempFolder = System.IO.Path.GetTempPath() + StringTable.Get(-598077253);
        if (!System.IO.Directory.Exists(tempFolder))
        {
            System.IO.Directory.CreateDirectory(tempFolder);
        }

        string tempfile = System.IO.Path.GetRandomFileName();
        return tempFolder + StringTable.Get(-598205223) + tempfile;
    }

    /// <summary>
    /// Year 1 is the "no date" marker that ParseDateString returns on failure, so this is false for
    /// those results and for default(DateTime).
    /// </summary>
    public bool HasDate(DateTime date)
    {
        return date.Year != 1;
    }

    /// <summary>
    /// Accepts strings of length 10 or more (digits at 0-3, 5-6 and 8-9) or exactly 8 (packed
    /// yyyyMMdd). The false result for a bad date comes from the DateTime constructor throwing
    /// inside the try, for example month 13 or day 31 in a 30-day month. Any other length, or null,
    /// returns false.
    /// </summary>
    public bool IsValidDateString(string tmpSet)
    {
        if (tmpSet == null) return false;
        bool isNull = false;

        try
        {
            if (tmpSet.Length >= 10)
            {
                int yy, mm, dd;
                bool ok = int.TryParse(tmpSet.Substring(0, 4), out yy);

                if (ok) { ok = int.TryParse(tmpSet.Substring(5, 2), out mm); }
                else { mm = 0; }
                if (ok) { ok = int.TryParse(tmpSet.Substring(8, 2), out dd); }
                else { dd = 0; }
                if (ok) { var tDate = new DateTime(yy, mm, dd); }
                else { var tDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day); }

                isNull = true;
            }
            else if (tmpSet.Length == 8)
            {
                int yy, mm, dd;
                bool ok = int.TryParse(tmpSet.Substring(0, 4), out yy);

                if (ok) { ok = int.TryParse(tmpSet.Substring(4, 2), out mm); }
                else { mm = 0; }
                if (ok) { ok = int.TryParse(tmpSet.Substring(6, 2), out dd); }
                else { dd = 0; }
                if (ok) { var tDate = new DateTime(yy, mm, dd); }
                else { var tDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day); }

                isNull = true;
            }
            else { isNull = false; }
        }
        catch { isNull = false; }

        return isNull;
    }

    /// <summary>
    /// Chooses a layout by length. A length of 21 or 22 reads year at 0, month at 6, day at 10 and
    /// a ':'-separated time from index 14. A length of 19, or 20 ending in 'Z', reads fixed
    /// positions as in "yyyy-MM-ddTHH:mm:ss". A length of 8 reads packed yyyyMMdd, and a length of
    /// 10 reads yyyy?MM?dd. A failed parse, an impossible date or any other length returns the
    /// year-1 marker. A null string throws at the Length check inside the try and also yields the
    /// marker.
    /// </summary>
    public DateTime ParseDateString(string tmpDate)
    {
        try
        {
            bool ok;

            if (tmpDate.Length == 21 || tmpDate.Length == 22)
            {
                string[] tmpTime;
                int ss, year, month, day, hour, min;

                tmpTime = tmpDate.Substring(14).Split(new char[] { ':' });
                ss = 0;

                ok = int.TryParse(tmpDate.Substring(0, 4), out year);
                if (ok) { ok = int.TryParse(tmpDate.Substring(6, 2), out month); }
                else { month = 0; }
                if (ok) { ok = int.TryParse(tmpDate.Substring(10, 2), out day); }
                else { day = 0; }
                // Any time part that does not split into exactly three pieces is taken as
                // midnight, and the date parsed above is still used.
                if (tmpTime.Length == 3)
                {
                    if (ok) { ok = int.TryParse(tmpTime[0], out hour); }
                    else { hour = 0; }
                    if (ok) { ok = int.TryParse(tmpTime[1], out min); }
                    else { min = 0; }
                    if (ok) { ok = int.TryParse(tmpTime[2], out ss); }
                }
                else { hour = 0; min = 0; ss = 0; }

                if (ok) { return new DateTime(year, month, day, hour, min, ss); }
                else { return new DateTime(1, 1, 1); }
            }
            else if ((tmpDate.Length == 19) || ((tmpDate.Length == 20) && (tmpDate[19] == 'Z')))
            {
                int ss, year, month, day, hour, min;

                ok = int.TryParse(tmpDate.Substring(0, 4), out year);
                if (ok) { ok = int.TryParse(tmpDate.Substring(5, 2), out month); }
                else { month = 0; }
                if (ok) { ok = int.TryParse(tmpDate.Substring(8, 2), out day); }
                else { day = 0; }
                if (ok) { ok = int.TryParse(tmpDate.Substring(11, 2), out hour); }
                else { hour = 0; }
                if (ok) { ok = int.TryParse(tmpDate.Substring(14, 2), out min); }
                else { min = 0; }
                if (ok) { ok = int.TryParse(tmpDate.Substring(17, 2), out ss); }
                else { ss = 0; }
                if (ok) { return new DateTime(year, month, day, hour, min, ss); }
                else { return new DateTime(1, 1, 1); }
            }
            else if (tmpDate.Length == 8)
            {
                int year, month, day;

                ok = int.TryParse(tmpDate.Substring(0, 4), out year);
                if (ok) { ok = int.TryParse(tmpDate.Substring(4, 2), out month); }
                else { month = 0; }
                if (ok) { ok = int.TryParse(tmpDate.Substring(6, 2), out day); }
                else { day = 0; }
                if (ok) { return new DateTime(year, month, day); }
                else { return new DateTime(1, 1, 1); }
            }
            else if (tmpDate.Length == 10)
            {
                int year, month, day;

                ok = int.TryParse(tmpDate.Substring(0, 4), out year);
                if (ok) { ok = int.TryParse(tmpDate.Substring(5, 2), out month); }
                else { month = 0; }
                if (ok) { ok = int.TryParse(tmpDate.Substring(8, 2), out day); }
                else { day = 0; }
                if (ok) { return new DateTime(year, month, day); }
                else { return new DateTime(1, 1, 1); }
            }
            else { return new DateTime(1, 1, 1); }
        }
        catch { return new DateTime(1, 1, 1); }
    }

    /// <summary>
    /// Returns an empty string for the year-1 marker; otherwise it fills a table format with year
    /// and zero-padded two-digit month, day, hour, minute and second.
    /// </summary>
    public string FormatDateTimeFull(DateTime info)
    {
        int hour = info.Hour;
        int mins = info.Minute;
        int sec = info.Second;

        if (info.Year == 1)
        {
            return string.Empty;
        }
        else
        {
            return string.Format(StringTable.Get(-598020288),
                    info.Date.Year.ToString(), info.Date.Month.ToString().PadLeft(2, '0'), info.Date.Day.ToString().PadLeft(2, '0'), hour.ToString().PadLeft(2, '0'), mins.ToString().PadLeft(2, '0'), sec.ToString().PadLeft(2, '0'));
        }
    }

    /// <summary>
    /// Same fields and year-1 rule as FormatDateTimeFull, with a different table format for the
    /// layout.
    /// </summary>
    public string FormatDateTimeSeparated(DateTime info)
    {
        int hour = info.Hour;
        int mins = info.Minute;
        int sec = info.Second;

        if (info.Year == 1)
        {
            return string.Empty;
        }
        else
        {
            return string.Format(StringTable.Get(-598020242), info.Date.Year.ToString(), info.Date.Month.ToString().PadLeft(2, '0'), info.Date.Day.ToString().PadLeft(2, '0'), hour.ToString().PadLeft(2, '0'),
                                                                        mins.ToString().PadLeft(2, '0'), sec.ToString().PadLeft(2, '0'));
        }
    }

    /// <summary>
    /// Time only, zero-padded to two digits each; no year-1 check, so the marker formats as
    /// midnight.
    /// </summary>
    public string FormatTime(DateTime info)
    {
        return string.Format(StringTable.Get(-598020340), info.Hour.ToString().PadLeft(2, '0'), info.Minute.ToString().PadLeft(2, '0'), info.Second.ToString().PadLeft(2, '0'));
    }

    /// <summary>
    /// Date only through a table format; the year-1 marker gives an empty string. The year is not
    /// padded, so years below 1000 print with fewer than four digits.
    /// </summary>
    public string FormatDate(DateTime info)
    {
        if (info.Year == 1)
        {
            return string.Empty;
        }
        else
        {
            return string.Format(StringTable.Get(-598138734),
                                    info.Date.Year.ToString(), info.Date.Month.ToString().PadLeft(2, '0'), info.Date.Day.ToString().PadLeft(2, '0'));
        }
    }

    /// <summary>
    /// Same as FormatDate with another table format.
    /// </summary>
    public string FormatDateSlashed(DateTime info)
    {
        if (info.Year == 1)
        {
            return string.Empty;
        }
        else
        {
            return string.Format(StringTable.Get(-598020322),
                                    info.Date.Year.ToString(), info.Date.Month.ToString().PadLeft(2, '0'), info.Date.Day.ToString().PadLeft(2, '0'));
        }
    }

    /// <summary>
    /// Same as FormatDate with a third table format.
    /// </summary>
    public string FormatDateDotted(DateTime info)
    {
        if (info.Year == 1)
        {
            return string.Empty;
        }
        else
        {
            return string.Format(StringTable.Get(-598020320),
                                    info.Date.Year.ToString(), info.Date.Month.ToString().PadLeft(2, '0'), info.Date.Day.ToString().PadLeft(2, '0'));
        }
    }

    /// <summary>
    /// Splits a second count into hours, minutes and seconds without wrapping at 24 hours. For
    /// example, 3725 gives 1, 2 and 5, printed as 01, 02 and 05 with a table separator, and 90000
    /// gives hour 25. Negative input yields negative parts with a '-' that PadLeft does not account
    /// for.
    /// </summary>
    public string FormatSecondsAsClock(int seconds, bool withSecond)
    {
        string buf;
        int mins = seconds / 60;
        int secs = seconds % 60;
        int hour = mins / 60;
        mins = mins % 60;

        if (withSecond)
        {
            buf = PadNumber(hour, 2) + StringTable.Get(-598192519) + PadNumber(mins, 2) + StringTable.Get(-598192519) + PadNumber(secs, 2);
        }
        else
        {
            buf = PadNumber(hour, 2) + StringTable.Get(-598192519) + PadNumber(mins, 2);
        }
        return buf;
    }

    /// <summary>
    /// Returns whole hours plus whole minutes as a fraction and drops leftover seconds. For
    /// example, 5430 gives 1 hour and 30 minutes, so 1.5, while 5459 also gives 1.5. Zero or
    /// negative input gives 0.
    /// </summary>
    public double SecondsToHours(int seconds)
    {
        double ret = 0;

        if (seconds > 0)
        {
            int hr = seconds / 3600;
            seconds -= hr * 60 * 60;
            int mn = seconds / 60;
            ret = hr;
            ret += (double)mn / 60;
        }
        return ret;
    }

    /// <summary>
    /// Accepts only five characters with the table separator at index 2 and returns hours * 3600 +
    /// minutes * 60. For example, hours 01 and minutes 30 give 5400. Either part that is not
    /// numeric counts as 0, and any other shape gives 0.
    /// </summary>
    public int ParseClockToSeconds(string timeStr)
    {
        int ret = 0;

        if (timeStr.Length == 5 && timeStr.Substring(2, 1) == StringTable.Get(-598192519))
        {
            ret = ParseIntOrZero(timeStr.Substring(0, 2)) * 60 * 60 + ParseIntOrZero(timeStr.Substring(3)) * 60;
        }

        return ret;
    }

    /// <summary>
    /// Like ParseClockToSeconds but checks for a literal ':' and returns hours as a double. For
    /// example, "01:30" gives 1.5 and "07:45" gives 7.75.
    /// </summary>
    public double ParseClockToHours(string timeStr)
    {
        double ret = 0;

        if (timeStr.Length == 5 && timeStr[2] == ':')
        {
            var a = ParseIntOrZero(timeStr.Substring(3));
            ret = ParseIntOrZero(timeStr.Substring(0, 2)) + (double)(a / 60.0);
        }

        return ret;
    }

    /// <summary>
    /// PadLeft never cuts, so a value wider than size comes back whole; a negative value keeps its
    /// '-' in front of the padding count.
    /// </summary>
    public string PadNumber(int value, int size)
    {
        return value.ToString().PadLeft(size, '0');
    }

    /// <summary>
    /// int.TryParse writes 0 on failure, so null, empty, out-of-range or non-numeric input all give
    /// 0.
    /// </summary>
    public int ParseIntOrZero(string value)
    {
        int getValue = 0;
        int.TryParse(value, out getValue);
        return getValue;
    }


    /// <summary>
    /// NumberStyles.Number with the invariant culture accepts a leading sign, ',' group separators
    /// and '.' decimals; anything unparsable gives 0.
    /// </summary>
    public double ParseDoubleInvariant(string value)
    {
        double getValue = 0;
        double.TryParse(value, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out getValue);
        return getValue;
    }

    /// <summary>
    /// Deletes a table string from the input before the same invariant parse, so that string cannot
    /// disturb the number; failure gives 0.
    /// </summary>
    public double ParseDoubleIgnoringSeparators(string str)
    {
        double getValue = 0;
        double.TryParse(str.Replace(StringTable.Get(-598178689), string.Empty), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out getValue);
        return getValue;
    }

    /// <summary>
    /// Invariant formatting with a table format prefix followed by size.
    /// </summary>
    public string FormatDecimalInvariant(double value, int size)
    {
        return value.ToString(StringTable.Get(-598201720) + size.ToString(), System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// PadLeft with '0'; a longer target is returned unchanged, and a null target throws.
    /// </summary>
    public string PadLeftZeros(string target, int num)
    {
        return target.PadLeft(num, '0');
    }

    /// <summary>
    /// Returns the index of the first entry whose field equals value1, or -1. Only MatchMode.iEdi
    /// compares Item; every other mode, the default ByItem included, compares Desc. A null value1
    /// gives -1 without touching the list.
    /// </summary>
    public int FindItemIndex(string value1, List<LookupItem> value2, MatchMode type = MatchMode.ByItem)
    {
        int idx;

        if (value1 == null)
        {
            idx = -1;
        }
        else
        {
            for (idx = 0; idx < value2.Count; idx++)
            {
                if (type == MatchMode.iEdi)
                {
                    if (value2[idx].Item == value1)
                    {
                        return idx;
                    }
                }
                else
                {
                    if (value2[idx].Desc == value1)
                    {
                        return idx;
                    }
                }
            }
            idx = -1;
        }
        return idx;
    }

    /// <summary>
    /// Same search as FindItemIndex, but the entry's Unit() must also equal value2. Either key
    /// being null gives -1.
    /// </summary>
    public int FindItemIndexByPair(string value1, string value2, List<LookupItem> value3, MatchMode type)
    {
        int idx;

        if (value1 == null || value2 == null)
        {
            idx = -1;
        }
        else
        {
            for (idx = 0; idx < value3.Count; idx++)
            {
                if (type == MatchMode.iEdi)
                {
                    if (value3[idx].Item == value1 && value3[idx].Unit() == value2)
                    {
                        return idx;
                    }
                }
                else
                {
                    if (value3[idx].Desc == value1 && value3[idx].Unit() == value2)
                    {
                        return idx;
                    }
                }
            }
            idx = -1;
        }
        return idx;
    }

    /// <summary>
    /// Prepares text for double.TryParse in the current culture. When the text lacks the culture's
    /// currency decimal separator and that separator equals one of two table strings, each
    /// occurrence of the other table string is swapped for it. Empty input, or text that still does
    /// not parse, gives 0. A null string throws at the Length check.
    /// </summary>
    public double ParseLocaleDouble(string str)
    {
        double val;
        if (str.Length > 0)
        {
            System.Globalization.NumberFormatInfo format = System.Globalization.CultureInfo.CurrentCulture.NumberFormat;
            if (!str.Contains(format.CurrencyDecimalSeparator))
            {
                if (format.CurrencyDecimalSeparator == StringTable.Get(-598178689))
                {
                    if (str.Contains(StringTable.Get(-598184861)))
                    {
                        str = str.Replace(StringTable.Get(-598184861), format.CurrencyDecimalSeparator);
                    }
                }
                else if (format.CurrencyDecimalSeparator == StringTable.Get(-598184861))
                {
                    if (str.Contains(StringTable.Get(-598178689)))
                    {
                        str = str.Replace(StringTable.Get(-598178689), format.CurrencyDecimalSeparator);
                    }
                }
            }
            double.TryParse(str, out val);
        }
        else
        {
            val = 0;
        }

        return val;
    }

    /// <summary>
    /// Adds or subtracts 2.5 away from zero, then truncates and uses integer division, which also
    /// rounds toward zero. For example, 7.4 becomes 9.9 and then 5, 7.5 becomes 10 and stays 10,
    /// and -7.5 becomes -10. An input of 0 takes the else path to -2.5 and ends at 0.
    /// </summary>
    public long RoundToNearestFive(double val)
    {
        if (val > 0)
        { val += 2.5; }
        else
        { val -= 2.5; }

        return ((long)val / 5) * 5;
    }

    /// <summary>
    /// Rounds half away from zero, so 2.5 becomes 3 and -2.5 becomes -3, then formats with no
    /// decimals through FormatFixed before converting to words.
    /// </summary>
    public string NumberToWordsRounded(double value)
    {
        value = Math.Round(value, 0, MidpointRounding.AwayFromZero);
        return NumberToWords(FormatFixed(value, 0));
    }

    /// <summary>
    /// Converts a digit string to words in four three-digit groups. Group index 3 holds the last
    /// three digits and is converted first, index 0 the first three. Each group's words get the
    /// unit word moneyUnit[3 - i], and the groups are joined from highest to lowest, each followed
    /// by a table separator string. A negative value has its table sign string removed and a table
    /// prefix placed first.
    /// </summary>
    public string NumberToWords(string num)
    {
        int i;
        string anum;
        string[] money = new string[] { StringTable.Get(-598210330), StringTable.Get(-598020304), StringTable.Get(-598020148), StringTable.Get(-598020136), StringTable.Get(-598020139), StringTable.Get(-598020116), StringTable.Get(-598020122), StringTable.Get(-598020112), StringTable.Get(-598020212) };
        string[] tens = new string[] { StringTable.Get(-598020197), StringTable.Get(-598020201), StringTable.Get(-598020190), StringTable.Get(-598020176), StringTable.Get(-598020530), StringTable.Get(-598020518), StringTable.Get(-598020503), StringTable.Get(-598020508), StringTable.Get(-598020491) };
        string[] dan = new string[] { StringTable.Get(-598020603), StringTable.Get(-598020577), StringTable.Get(-598020568) };
        string[] moneyUnit = new string[] { string.Empty, StringTable.Get(-598020571), StringTable.Get(-598020546), StringTable.Get(-598020403) };
        string comma, temp;
        string[] spans = new string[] { string.Empty, string.Empty, string.Empty, string.Empty };
        i = 3;

        if (ParseDoubleInvariant(num) < 0) { num = num.Replace(StringTable.Get(-598180956), string.Empty); comma = StringTable.Get(-598020390); }
        else { comma = string.Empty; }

        // Left-pads to twelve characters so the group indexes 0-9 always exist. PadLeft does not
        // shorten, so with more than twelve characters only the first twelve are read.
        num = num.Trim().PadLeft(12, '0');
        while (i >= 0)
        {
            anum = num[i * 3].ToString() + num[i * 3 + 1].ToString() + num[i * 3 + 2].ToString();
            // A group equal to this table string adds no words at all, including no unit word for
            // that group.
            if (anum == StringTable.Get(-598195545))
            {
                i--;
            }
            else
            {
                string alpha, beta, gama;

                gama = anum[0].ToString();
                if (gama.CompareTo(StringTable.Get(-598183900)) > 0)
                {
                    spans[i] += money[ParseIntOrZero(gama) - 1]; spans[i] += dan[2];
                }

                alpha = anum[1].ToString();
                beta = anum[2].ToString();

                // Two specific tens/units digit pairings use a single word from dan, chosen by the
                // tens digit, in place of the separate tens and units words.
                if (alpha == StringTable.Get(-598194948) && beta == StringTable.Get(-598183900) || alpha == StringTable.Get(-598183876) && beta == StringTable.Get(-598183900))
                {
                    spans[i] += dan[ParseIntOrZero(alpha) - 1];
                    spans[i] += moneyUnit[3 - i];
                }
                else
                {
                    if (alpha.CompareTo(StringTable.Get(-598183900)) > 0)
                    {
                        spans[i] += tens[ParseIntOrZero(alpha) - 1];
                    }
                    if (beta.CompareTo(StringTable.Get(-598183900)) > 0)
                    {
                        spans[i] += money[ParseIntOrZero(beta) - 1];
                    }
                    spans[i] += moneyUnit[3 - i];
                }
                i--;
            }
        }

        temp = comma;
        for (i = 0; i < 4; i++)
        {
            if (spans[i] != string.Empty) { temp = temp + spans[i] + StringTable.Get(-598180956); }
        }
        return temp;
    }

    /// <summary>
    /// Checks a ten-character number. The first character must be '8', and characters 1-5 must
    /// equal the text of the whole-day count from 1867-01-01 to dt. The last digit must equal the
    /// sum of digit(i) * (i + 1) for positions 0-8, taken modulo 11. For example, digits 1-9 in
    /// order give a sum of 285, and 285 % 11 = 10, which no single digit matches. Any exception
    /// gives false.
    /// </summary>
    public bool IsValidIdNumber(string jumin, DateTime dt)
    {
        int a = jumin.Length;
        bool isValid = (a == 10);

        try
        {
            if (isValid)
            {
                isValid = jumin[0] == '8';

                if (isValid)
                {
                    int sum = 0, i;

                    DateTime SDate = new DateTime(1867, 1, 1);
                    string count = (dt - SDate).TotalDays.ToString();

                    isValid = (jumin.Substring(1, 5) == count);

                    if (isValid)
                    {
                        for (i = 0; i < 9; i++)
                        {
                            var bb = (jumin[i] - '0');

                            int val = bb * (i + 1);
                            sum = sum + val;
                        }

                        sum = sum % 11;
                        isValid = (sum == jumin[9] - '0');
                    }
                }
            }
        }
        catch
        {
            isValid = false;
        }
        return isValid;
    }

    /// <summary>
    /// Processes the input one character at a time. A character found in katab is replaced by a
    /// fixed table string, a character found in kctab becomes the character at the same position in
    /// calltab, and anything else is copied. The katab test comes first, so a character in both
    /// sets takes the katab path.
    /// </summary>
    public string ConvertSymbols(string daet)
    {
        string callstr = string.Empty;
        bool ok = false;
        int idx;
        string katab = StringTable.Get(-598020376);
        string kctab = StringTable.Get(-598020364);
        string calltab = StringTable.Get(-598020447);

        for (idx = 0; idx < daet.Length; idx++)
        {
            for (int j = 0; j < katab.Length; j++)
            {
                if (daet.Substring(idx, 1) == katab[j].ToString())
                {
                    callstr += StringTable.Get(-598020792);
                    ok = true;
                    break;
                }
            }

            if (!ok)
            {
                for (int j = 0; j < kctab.Length; j++)
                {
                    if (kctab[j] == daet[idx])
                    {
                        callstr += calltab[j].ToString();
                        ok = true;
                        break;
                    }
                }

                if (!ok) { callstr += daet.Substring(idx, 1); }
                else { ok = false; }
            }
            else { ok = false; }
        }

        return callstr;
    }

    /// <summary>
    /// Applies ReplaceCharsByMap with a fixed pair of table strings.
    /// </summary>
    public string MapCharacters(string daet)
    {
        return ReplaceCharsByMap(daet, StringTable.Get(-598020800), StringTable.Get(-598020779));
    }

    /// <summary>
    /// Replaces characters pass by pass in table order, so a later pair can rewrite the output of
    /// an earlier one. For example, tab "ab" and calltab "bc" turn "a" into "b" and then "c".
    /// Tables of unequal length leave the input unchanged.
    /// </summary>
    public string ReplaceCharsByMap(string daet, string tab, string calltab)
    {
        if (tab.Length == calltab.Length)
        {
            for (int i = 0; i < tab.Length; i++)
            {
                daet = daet.Replace(tab[i], calltab[i]);
            }
        }
        else
        {
            return daet;
        }

        return daet;
    }

    /// <summary>
    /// Replaces every character in the katab set with a fixed table string and copies all other
    /// characters.
    /// </summary>
    public string RemoveSetOneChars(string daet)
    {
        string callstr = string.Empty;
        bool ok = false;
        int idx, j;
        string katab = StringTable.Get(-598020762);

        for (idx = 0; idx < daet.Length; idx++)
        {
            for (j = 0; j < katab.Length; j++)
            {
                if (daet.Substring(idx, 1) == katab[j].ToString())
                {
                    callstr += StringTable.Get(-598020792);
                    ok = true;
                    break;
                }
            }

            if (!ok) { callstr += daet.Substring(idx, 1); }
            else { ok = false; }
        }
        return callstr;
    }

    /// <summary>
    /// Same steps as RemoveSetOneChars with a different character set.
    /// </summary>
    public string RemoveSetTwoChars(string daet)
    {
        string callstr = string.Empty;
        bool ok = false;
        int idx, j;
        string katab = StringTable.Get(-598020657);

        for (idx = 0; idx < daet.Length; idx++)
        {
            for (j = 0; j < katab.Length; j++)
            {
                if (daet.Substring(idx, 1) == katab[j].ToString())
                {
                    callstr += StringTable.Get(-598020792);
                    ok = true;
                    break;
                }
            }

            if (!ok) { callstr += daet.Substring(idx, 1); }
            else { ok = false; }
        }
        return callstr;
    }

    /// <summary>
    /// Writes each byte as three zero-padded decimal digits followed by a table separator string.
    /// For example, { 7, 255 } gives "007" + separator + "255" + separator.
    /// </summary>
    public string BytesToPaddedDecimal(byte[] buffer)
    {
        string data = string.Empty;
        for (int i = 0; i < buffer.Length; i++)
        {
            data = data + PadNumber((int)buffer[i], 3) + StringTable.Get(-598177987);
        }
        return data;
    }

    //STRING To CHARARRAY
    public char[] ParseCharGroups(string data)
    {
        int idx, ptr;

        char[] ary = new char[data.Length / 4];

        idx = 0; ptr = 0;
        while (idx < data.Length)
        {
            ary[ptr] = (char)ParseIntOrZero(data.Substring(idx, 3));
            idx += 4;
            ptr++;
        }

        return ary;
    }

    /// <summary>
    /// Byte form of ParseCharGroups; codes above 255 keep only their low eight bits through the
    /// byte cast.
    /// </summary>
    public byte[] ParseByteGroups(string data)
    {
        int idx, ptr;

        byte[] ary = new byte[data.Length / 4];

        idx = 0; ptr = 0;
        while (idx < data.Length)
        {
            ary[ptr] = (byte)ParseIntOrZero(data.Substring(idx, 3));
            idx += 4;
            ptr++;
        }

        return ary;
    }

    /// <summary>
    /// XORs the array in place with the password characters repeated from the start. Applying it
    /// again with the same password restores the input. An empty password leaves the array
    /// unchanged.
    /// </summary>
    public char[] XorChars(char[] buf, string password)
    {
        if (password != string.Empty)
        {
            int pos, i;
            int xorpwsize = password.Length;

            pos = 0;
            while (pos < buf.Length)
            {
                i = 0;
                while (pos < buf.Length && i < xorpwsize)
                {
                    buf[pos++] ^= password[i++];
                }
            }
        }

        return buf;
    }

    /// <summary>
    /// Byte form of XorChars: each password character is cut to its low eight bits before the XOR,
    /// and the caller's array is changed and also returned.
    /// </summary>
    public byte[] XorBytes(byte[] buf, string password)
    {
        if (password != string.Empty)
        {
            int pos, i;
            int xorpwsize = password.Length;

            pos = 0;
            while (pos < buf.Length)
            {
                i = 0;
                while (pos < buf.Length && i < xorpwsize)
                {
                    buf[pos++] ^= (byte)password[i++];
                }
            }
        }

        return buf;
    }

    /// <summary>
    /// Needs exactly nine characters. The first eight digits are weighted 3, 7, 3, 7, and so on,
    /// and the sum modulo 10 must equal the ninth digit. For example, "12345678" weighs to 188, so
    /// "123456788" passes. Non-digit characters enter the sum as their code minus '0'.
    /// </summary>
    public bool IsValidCheckDigit(string value)
    {
        int sum, i;

        bool isUse = (value.Length == 9);

        if (isUse)
        {
            int[] c = new int[] { 3, 7, 3, 7, 3, 7, 3, 7 };

            sum = 0;

            for (i = 0; i < 8; i++)
            {
                int calc = ((value[i] - '0') * c[i]);
                sum = sum + calc;
            }
            isUse = (sum % 10 == value[8] - '0');
        }

        return isUse;
    }

    /// <summary>
    /// Accepts an empty string, any 17-character string, or a 26-character string with '-' at index
    /// 8; no other content is checked.
    /// </summary>
    public bool IsValidFormatLength(string value)
    {
        return value.Length == 0 || value.Length == 17 || (value.Length == 26 && value[8] == '-') ? true : false;
    }

    /// <summary>
    /// Takes two five-character "HH?mm" times and returns the minutes from the first to the second.
    /// When the first sorts later, the span runs past midnight. For example, "23:30" to "00:15"
    /// gives (1440 - 30 - 1380) + 15 = 45. Equal times, or either string not five characters long,
    /// give 0. The ordering uses string.Compare, which relies on the fixed-width zero-padded form.
    /// </summary>
    public int MinutesBetween(string value1, string value2)
    {
        int ret;

        if (value1.Length == 5 && value2.Length == 5)
        {
            int to1, to2;

            if (string.Compare(value1, value2) > 0)
            {
                to1 = 1440 - ParseIntOrZero(value1.Substring(3, 2)) - ParseIntOrZero(value1.Substring(0, 2)) * 60;
                to2 = ParseIntOrZero(value2.Substring(3, 2)) + ParseIntOrZero(value2.Substring(0, 2)) * 60;
                ret = to1 + to2;
            }
            else if (string.Compare(value1, value2) < 0)
            {
                to1 = ParseIntOrZero(value1.Substring(3, 2)) + ParseIntOrZero(value1.Substring(0, 2)) * 60;
                to2 = ParseIntOrZero(value2.Substring(3, 2)) + ParseIntOrZero(value2.Substring(0, 2)) * 60;
                ret = to2 - to1;
            }
            else
            {
                ret = 0;
            }
        }
        else
        {
            ret = 0;
        }
        return ret;
    }

    /// <summary>
    /// Loads an icon from an application resource whose URI comes from a table format filled with
    /// path, and converts it to a WPF BitmapSource through its HICON handle. Any failure closes the
    /// stream if it was opened, logs the message through FileWriter.WriteLog and returns null.
    /// </summary>
    public ImageSource LoadIconImage(string path)
    {
        System.IO.Stream iconStream = null;
        try
        {
            iconStream = Application.GetResourceStream(new Uri(string.Format(StringTable.Get(-598020680), path))).Stream;
            System.Drawing.Icon newIcon = new System.Drawing.Icon(iconStream);

            // The stream is closed here on success, after the Icon has been built from it and
            // before the conversion; the catch closes it on failure.
            iconStream.Close();
            return System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(newIcon.Handle, Int32Rect.Empty,
                        System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }
        catch (Exception e)
        {
            if (iconStream != null) { iconStream.Close(); }
            FileWriter.WriteLog(StringTable.Get(-598021035) + e.Message);
        }
        return null;
    }
}
