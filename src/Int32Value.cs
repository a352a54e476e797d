/*
 * Holds a 32-bit integer inside a TypedValue hierarchy that tells value types apart by a kind
 * number, 15 for this class. It takes a value from a boxed object or from another TypedValue by
 * casting each source to int. Clone copies both the value and the flags.
 */
using System;
using System.Runtime.CompilerServices;


#nullable disable annotations

internal sealed class Int32Value : TypedValue
{
 private int value;
 /// <summary>
 /// Kind 15 is the number CopyFrom matches to recognise another Int32Value.
 /// </summary>
 public Int32Value() : base(15)
 {
 }

 public Int32Value(int b) : this()
 {
  value = b;
 }

 public int GetValue()
 {
  return value;
 }

 public void SetValue(int b)
 {
  value = b;
 }

 [SpecialName]
 public override object ObjectValue()
 {
  return GetValue();
 }

 [SpecialName]
 public override void ObjectValue(object b)
 {
  // Explicit casts are used for these types, so fractional values are truncated (3.9 becomes 3)
  // instead of rounded.
  if (b is long)
  {
   SetValue((int)((long)b));
   return;
  }

  if (b is ushort)
  {
   SetValue((int)(ushort)b);
   return;
  }

  if (b is uint)
  {
   SetValue((int)(uint)b);
   return;
  }

  if (b is ulong)
  {
   SetValue((int)(ulong)b);
   return;
  }

  if (b is float)
  {
   SetValue((int)(float)b);
   return;
  }

  if (b is double)
  {
   SetValue((int)(double)b);
   return;
  }

  // All other types go through Convert.ToInt32, which throws OverflowException on out-of-range
  // values, unlike the casts above. A null object gives 0.
  SetValue(Convert.ToInt32(b));
 }

 public override TypedValue Clone()
 {
  Int32Value copy = new Int32Value();
  copy.SetValue(value);
  // Flags travel with the value, so the copy carries the same flags as the original.
  copy.SetFlags(GetFlags());
  return copy;
 }

 public override TypedValue CopyFrom(TypedValue other)
 {
  // Flags are copied before the kind is checked, so an unsupported kind still changes this
  // object's flags before the exception is thrown.
  this.SetFlags(other.GetFlags());
  switch (other.GetKind())
  {
   case 19:
    // Each case casts the other value to its concrete class by kind number; booleans go through
    // Convert.ToByte, so true becomes 1.
    this.SetValue((int)Convert.ToByte(((BoolVariant)other).Value()));
    break;

   case 23:
    SetValue((int)((ByteValue)other).GetValue());
    break;

   case 20:
    SetValue((int)((ShortNode)other).GetShort());
    break;

   case 15:
    SetValue(((Int32Value)other).GetValue());
    break;

   case 18:
    SetValue((int)((DecimalVariant)other).GetValue());
    break;

   case 9:
    SetValue((int)((UnsignedShortValue)other).GetRawValue());
    break;

   case 26:
    SetValue(Convert.ToInt32(((ByteVariant)other).GetValue()));
    break;

   case 10:
    SetValue(Convert.ToInt32(((EnumValue)other).GetValue()));
    break;

   case 7:
    SetValue(Convert.ToInt32(((ArrayNode)other).GetValue()));
    break;

   case 22:
    SetValue((int)((IntPtrValue)other).GetValue());
    break;

   case 14:
    SetValue((int)(uint)((UnsignedSizeVariant)other).Size());
    break;

   case 24:
    SetValue((int)((SingleVariant)other).GetValue());
    break;

   case 11:
    SetValue((int)((DoubleValue)other).GetValue());
    break;

   case 17:
    SetValue((int)((IntValue)other).GetValue());
    break;

   case 21:
    SetValue((int)((UIntValue)other).GetValue());
    break;

   default:
    // Kinds without a case throw ArgumentOutOfRangeException.
    throw new ArgumentOutOfRangeException();
  }

  return this;
 }
}
