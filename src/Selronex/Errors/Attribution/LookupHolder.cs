internal sealed partial class LookupHolder { public LookupHolder() {} 
static LocalizedStrings sharedStrings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
}
