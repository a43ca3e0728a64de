using System;

/// <summary>
///     Represents a byte.
/// </summary>
internal sealed class ByteValue : ValueWrapper
{
    /// <summary>
    ///     Gets or sets the value for this <see cref="ByteValue" />.
    /// </summary>
    private byte Value { get; set; }

    /// <summary>
    ///     Gets the value for this <see cref="ByteValue" />.
    /// </summary>
    public byte GetValue9()
    {
        return Value;
    }

    /// <summary>
    ///     Sets the value for this <see cref="ByteValue" />.
    /// </summary>
    public void SetValue(byte value)
    {
        Value = value;
    }

    /// <inheritdoc />
    public override ValueWrapper Clone()
    {
        // The copy takes both the value and the runtime type.
        var newByte = new ByteValue();

        newByte.SetValue(Value);
        newByte.SetRuntimeType(GetRuntimeType());

        return newByte;
    }

    /// <inheritdoc />
    public override object GetValue()
    {
        return Value;
    }

    /// <inheritdoc />
    public override void SetValue(object value)
    {
        // Numeric types are cast, which in the default unchecked context keeps only the low 8
        // bits: 300 becomes 44 (300 − 256) and −1 becomes 255. Floating-point values are truncated
        // first, so 3.9 becomes 3.
        switch (value)
        {
            case short signed16BitInteger:
                Value = (byte) signed16BitInteger;
                break;
            case int signed32BitInteger:
                Value = (byte) signed32BitInteger;
                break;
            case long signed64BitInteger:
                Value = (byte) signed64BitInteger;
                break;
            case ushort unsigned16BitInteger:
                Value = (byte) unsigned16BitInteger;
                break;
            case uint unsigned32BitInteger:
                Value = (byte) unsigned32BitInteger;
                break;
            case ulong unsigned64BitInteger:
                Value = (byte) unsigned64BitInteger;
                break;
            case float floatingPoint:
                Value = (byte) floatingPoint;
                break;
            case double doubleFloatingPoint:
                Value = (byte) doubleFloatingPoint;
                break;
            default:
                // Other types go through Convert.ToByte, which throws OverflowException for values
                // outside 0 to 255 instead of wrapping, and gives 0 for null.
                Value = Convert.ToByte(value);
                break;
        }
    }

    /// <inheritdoc />
    public override ValueWrapper Combine(ValueWrapper returnable)
    {
        // The runtime type is taken over before the switch, so it has already changed even when an
        // unknown kind throws below.
        SetRuntimeType(returnable.GetRuntimeType());

        // Overwrites this instance and returns it. The cast branches wrap as in SetValue, the
        // Convert.ToByte branches throw when out of range, and a Boolean becomes 1 or 0.
        switch (returnable.GetKind())
        {
            case ReturnTypes.Boolean:
                Value = Convert.ToByte(((BoolValue) returnable).Value);
                break;
            case ReturnTypes.Byte:
                Value = ((ByteValue) returnable).GetValue9();
                break;
            case ReturnTypes.Float:
                Value = (byte) ((LengthSetting) returnable).GetLength();
                break;
            case ReturnTypes.Character:
                Value = (byte) ((NullVariant) returnable).GetNumber();
                break;
            case ReturnTypes.Long:
                Value = (byte) ((Int64Value) returnable).GetValue8();
                break;
            case ReturnTypes.SignedByte:
                Value = (byte) ((SByteValue) returnable).GetValue7();
                break;
            case ReturnTypes.Utf16String:
                Value = Convert.ToByte(((EnumWrapper) returnable).GetEnumValue());
                break;
            case ReturnTypes.Double:
                Value = (byte) ((NumericSetting) returnable).Amount;
                break;
            case ReturnTypes.Integer:
                Value = (byte) ((SignedValue) returnable).GetSignedValue();
                break;
            case ReturnTypes.IntegerPointer:
                Value = (byte) (int) ((EmptyVariant) returnable).GetPointer();
                break;
            case ReturnTypes.UnsignedIntegerPointer:
                Value = (byte) (uint) ((UIntPtrValue) returnable).GetValue2();
                break;
            case ReturnTypes.UnsignedShort:
                Value = (byte) ((UShortValue) returnable).Value;
                break;
            case ReturnTypes.UnsignedInteger:
                Value = (byte) ((UInt32Value) returnable).GetValue6();
                break;
            case ReturnTypes.UnsignedLong:
                Value = (byte) ((ValueHolder) returnable).GetValue3();
                break;
            case ReturnTypes.Short:
                Value = Convert.ToByte(((AngleSetting) returnable).GetAngle());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }
}
