using System;

/// <summary>
/// Wraps a UIntPtr. Combine takes the runtime type and value from another wrapper and picks the
/// conversion by that wrapper's kind code.
/// </summary>
internal sealed class UIntPtrValue : ValueWrapper
{
	private UIntPtr pointerValue;

	public UIntPtr GetValue2()
	{
		return pointerValue;
	}

	public void SetValue(UIntPtr value)
	{
		pointerValue = value;
	}

	public override ValueWrapper Clone()
	{
		UIntPtrValue clone = new UIntPtrValue();
		clone.SetValue(pointerValue);
		clone.SetRuntimeType(GetRuntimeType());
		return clone;
	}

	public override object GetValue()
	{
		return GetValue2();
	}

	public override void SetValue(object value)
	{
		SetValue((UIntPtr)value);
	}

	public override ValueWrapper Combine(ValueWrapper value)
	{
		// The runtime type is copied before the switch, so it changes even when the kind is
		// rejected and the method throws.
		SetRuntimeType(value.GetRuntimeType());
		switch (value.GetKind())
		{
		case 16:
			SetValue((UIntPtr)(uint)((UShortValue)value).Value());
			break;
		case 3:
			SetValue((UIntPtr)((UInt32Value)value).GetValue6());
			break;
		case 13:
			SetValue((UIntPtr)(ulong)((Int64Value)value).GetValue8());
			break;
		case 14:
			SetValue((UIntPtr)((ValueHolder)value).GetValue3());
			break;
		case 7:
			SetValue((UIntPtr)(ulong)((AngleSetting)value).Value());
			break;
		case 22:
			SetValue((UIntPtr)(ulong)((SignedValue)value).Value());
			break;
		case 19:
			SetValue(new UIntPtr(Convert.ToUInt64(((EnumWrapper)value).Value())));
			break;
		case 8:
			SetValue((UIntPtr)(ulong)((NumericSetting)value).Amount());
			break;
		case 1:
			SetValue((UIntPtr)(ulong)((NullVariant)value).Value());
			break;
		case 20:
			SetValue(((UIntPtrValue)value).GetValue2());
			break;
		case 12:
			SetValue((UIntPtr)(uint)((ByteValue)value).GetValue9());
			break;
		case 9:
		case 10:
		case 11:
		case 15:
		case 17:
		case 18:
		case 21:
		// These kinds and any unknown kind have no conversion and throw
		// ArgumentOutOfRangeException.
		default:
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}
}
