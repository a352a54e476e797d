/// <summary>
/// Stores a ushort as a TypedValue with kind code 9 and converts it from boxed numbers and from
/// other TypedValue kinds. ObjectValue(object) checks boxed types in a fixed order and uses
/// explicit casts. In an unchecked context these wrap integers, so int 70000 becomes 4464 and -1
/// becomes 65535, and they drop fractions, so 3.9 becomes 3. Other inputs, such as a boxed byte or
/// ushort, go to Convert.ToUInt16. That call returns 0 for null and throws OverflowException for
/// out-of-range values.
/// </summary>
internal sealed class UnsignedShortValue : TypedValue
{
	private ushort rawValue;
	public UnsignedShortValue() : base(9)
	{
	}
	public ushort GetRawValue()
	{
		return rawValue;
	}
	public void SetRawValue(ushort value)
	{
		rawValue = value;
	}
	public override object ObjectValue()
	{
		return GetRawValue();
	}
	public override void ObjectValue(object value)
	{
		if (value is short)
		{
			SetRawValue((ushort)(short)value);
			return;
		}
		if (value is int)
		{
			SetRawValue((ushort)(int)value);
			return;
		}
		if (value is long)
		{
			SetRawValue((ushort)(long)value);
			return;
		}
		if (value is uint)
		{
			SetRawValue((ushort)(uint)value);
			return;
		}
		if (value is ulong)
		{
			SetRawValue((ushort)(ulong)value);
			return;
		}
		if (value is float)
		{
			SetRawValue((ushort)(float)value);
			return;
		}
		if (value is double)
		{
			SetRawValue((ushort)(double)value);
			return;
		}
		SetRawValue(System.Convert.ToUInt16(value));
	}
	/// <summary>
	/// The copy gets both the value and the name; the copy's kind comes from its constructor.
	/// </summary>
	public override TypedValue Clone()
	{
		UnsignedShortValue copy = new UnsignedShortValue();
		copy.SetRawValue(rawValue);
		copy.SetName(GetName());
		return copy;
	}
	/// <summary>
	/// Takes other's name, then casts other to the class that its kind code selects and narrows the
	/// value to ushort. A kind not listed throws ArgumentOutOfRangeException after the name has
	/// already been copied.
	/// </summary>
	public override TypedValue CopyFrom(TypedValue other)
	{
		this.SetName(other.GetName());
		switch (other.GetKind())
		{
		case 19:
			// The value first passes through Convert.ToByte before it is widened to ushort.
			SetRawValue((ushort)System.Convert.ToByte(((BoolVariant)other).Value()));
			break;
		case 23:
			SetRawValue((ushort)((ByteValue)other).GetValue());
			break;
		case 20:
			SetRawValue((ushort)((ShortNode)other).GetShort());
			break;
		case 15:
			SetRawValue((ushort)((Int32Value)other).GetValue());
			break;
		case 18:
			SetRawValue((ushort)((DecimalVariant)other).GetValue());
			break;
		case 9:
			SetRawValue(((UnsignedShortValue)other).GetRawValue());
			break;
		case 21:
			SetRawValue((ushort)((UIntValue)other).GetValue());
			break;
		case 26:
			SetRawValue((ushort)((ByteVariant)other).GetValue());
			break;
		case 17:
			SetRawValue((ushort)((IntValue)other).GetValue());
			break;
		case 10:
			SetRawValue(System.Convert.ToUInt16(((EnumValue)other).GetValue()));
			break;
		case 7:
			SetRawValue(System.Convert.ToUInt16(((ArrayNode)other).GetValue()));
			break;
		case 22:
			// The value is narrowed to int first and then to ushort.
			SetRawValue((ushort)(int)((IntPtrValue)other).GetValue());
			break;
		case 14:
			SetRawValue((ushort)(uint)((UnsignedSizeVariant)other).Size());
			break;
		case 24:
			SetRawValue((ushort)((SingleVariant)other).GetValue());
			break;
		case 11:
			SetRawValue((ushort)((DoubleValue)other).GetValue());
			break;
		default:
			throw new System.ArgumentOutOfRangeException();
		}
		return this;
	}
}
