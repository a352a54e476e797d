/*
 * Refers to one element of an Array through an index vector, as a typed value of kind 13. Value
 * reads and writes that element directly, and Duplicate and CopyFrom share the same array and
 * index objects rather than copying them.
 */
using System;

internal sealed class ArrayRef : ArrayRefBase
{
	private Array array;

	private int[] indices;

	public ArrayRef() : base(13)
	{
	}

	public Array GetArray()
	{
		return this.array;
	}

	public void SetArray(Array value)
	{
		this.array = value;
	}

	public int[] GetIndices()
	{
		return this.indices;
	}

	public void SetIndices(int[] value)
	{
		this.indices = value;
	}

	public override object Value
	{
		get
		{
			// Indices hold one entry per dimension, so their count must match the array's rank.
			return this.GetArray().GetValue(this.GetIndices());
		}
		set
		{
			this.GetArray().SetValue(value, this.GetIndices());
		}
	}

	public override TypedValue Duplicate()
	{
		ArrayRef copy = new ArrayRef();
		copy.SetArray(this.GetArray());
		copy.SetIndices(this.GetIndices());
		copy.SetTag(this.GetTag());
		copy.SetFlags(this.GetFlags());
		return copy;
	}

	/// <summary>
	/// 复制数据
	/// </summary>
	public override TypedValue CopyFrom(TypedValue source)
	{
		// Flags are copied before the kind check, so a source of another kind still overwrites
		// them before the exception.
		this.SetFlags(source.GetFlags());
		if (source.GetKind() == 13)
		{
			ArrayRef other = (ArrayRef)source;
			this.SetArray(other.GetArray());
			this.SetIndices(other.GetIndices());
			this.SetTag(other.GetTag());
		}
		else
		{
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	public override bool IsEqual(ArrayRefBase value)
	{
		ArrayRef other = (ArrayRef)value;
		return object.ReferenceEquals(this.GetArray(), other.GetArray()) && ArrayEqualityHelper.AreEqual(this.GetIndices(), other.GetIndices());
	}
}
