using System;

internal sealed class CharVariant : ValueWrapper
{
    /// <summary>
    /// Combine and Clone copy a runtime type together with this value.
    /// </summary>
    private char charValue;

    public char GetValue4()
    {
        return this.charValue;
    }

    public void SetValue(char value)
    {
        this.charValue = value;
    }

    public override object GetValue()
    {
        return this.GetValue4();
    }

    /// <summary>
    /// Convert.ToChar turns null into '\0' and throws FormatException for a string that is not
    /// exactly one character.
    /// </summary>
    public override void SetValue(object value)
    {
        this.SetValue(Convert.ToChar(value));
    }

    /// <summary>
    /// Copies the other wrapper's runtime type, converts its payload to a char and returns this
    /// instance, not a copy.
    /// </summary>
    public override ValueWrapper Combine(ValueWrapper value)
    {
        // The runtime type is set before the switch, so it has already changed if the cast or
        // conversion below throws.
        this.SetRuntimeType(value.GetRuntimeType());
        switch (value.GetKind())
        {
            case ValueKind.Boolean:
                this.SetValue((char)(((BoolValue)value).Value() ? 1 : 0));
                break;
            // The (char) casts below keep only the low 16 bits when compiled unchecked.
            case ValueKind.Int16:
                this.SetValue((char)((NullVariant)value).bue());
                break;
            case ValueKind.Int64:
                this.SetValue((char)((Int64Value)value).GetValue8());
                break;
            case ValueKind.Int32:
                this.SetValue((char)((LengthSetting)value).boe());
                break;
            case ValueKind.UInt32:
                this.SetValue((char)((UInt32Value)value).GetValue6());
                break;
            case ValueKind.UInt64:
                this.SetValue((char)((ValueHolder)value).GetValue3());
                break;
            case ValueKind.UInt16:
                this.SetValue((char)((UShortValue)value).Value());
                break;
            case ValueKind.IntPtr:
                this.SetValue((char)(int)((EmptyVariant)value).efq());
                break;
            case ValueKind.UIntPtr:
                this.SetValue((char)(uint)((UIntPtrValue)value).GetValue2());
                break;
            case ValueKind.Single:
                this.SetValue((char)((AngleSetting)value).ajy());
                break;
            case ValueKind.SByte:
                this.SetValue((char)((SByteValue)value).GetValue7());
                break;
            case ValueKind.Byte:
                this.SetValue((char)((ByteValue)value).GetValue9());
                break;
            case ValueKind.Char:
                this.SetValue(((CharVariant)value).GetValue4());
                break;
            case ValueKind.Double:
                this.SetValue((char)((EnumWrapper)value).ckn());
                break;
            // Kinds not listed, for example any new ValueKind member, are rejected.
            default:
                throw new ArgumentOutOfRangeException();
        }

        return this;
    }

    public override ValueWrapper Clone()
    {
        // Copies the value and runtime type so the copy can be combined without changing this one.
        CharVariant next = new CharVariant();
        next.SetValue(this.charValue);
        next.SetRuntimeType(this.GetRuntimeType());
        return next;
    }
}
