using System;

internal sealed class NumericValue : ValueWrapper
{
    private double value;

    public double GetValue6()
    {
        return value;
    }

    public void SetValue(double value)
    {
        this.value = value;
    }

    public override object GetValue()
    {
        return GetValue6();
    }

    public override void SetValue(object value)
    {
        SetValue(Convert.ToDouble(value));
    }

    public override ValueWrapper Clone()
    {
        // Copies both the number and the value type, so later changes to either instance stay
        // separate.
        NumericValue copy = new NumericValue();
        copy.SetValue(value);
        copy.SetValueType(GetValueType());
        return copy;
    }

    public override ValueWrapper Merge(ValueWrapper other)
    {
        // The type is copied before the kind is checked, so an unsupported kind throws after this
        // instance already has the new type but still holds its old number.
        SetValueType(other.GetValueType());
        switch (other.GetKind())
        {
            case 1:
                SetValue((double)((BoxedBoolean)other).GetValue1());
                break;
            case 3:
                SetValue((double)((BoxedChar)other).GetValue2());
                break;
            case 7:
                SetValue((double)((BoolVariant)other).GetValue8());
                break;
            case 8:
                SetValue(((NumericValue)other).GetValue6());
                break;
            case 12:
                SetValue((double)((ByteValueNode)other).GetValue5());
                break;
            case 13:
                SetValue((double)((LongValue)other).GetValue4());
                break;
            case 14:
                SetValue((double)((UnsignedVariant)other).Number());
                break;
            case 16:
                SetValue((double)((BoxedUInt32)other).GetValue7());
                break;
            case 17:
                SetValue((double)((SByteValue)other).GetValue3());
                break;
            case 22:
                SetValue((double)((Amount)other).GetValue9());
                break;
            case 26:
                SetValue((double)((BoxedSingle)other).GetValue10());
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        // Merge changes this instance in place and returns it, not a new wrapper.
        return this;
    }
}
