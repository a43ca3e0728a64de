internal sealed class NumericSetting : ValueWrapper
{
    private double amount;
    public double Amount() {
        return amount;
    }

    public void Amount(double a) {
        amount = a;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override object GetValue() {
        return Amount();
    }

    [System.Runtime.CompilerServices.SpecialName]
    public override void SetValue(object value) {
        // Accepts any IConvertible value. A null becomes 0, and a value that cannot be converted
        // throws.
        Amount(System.Convert.ToDouble(value));
    }

    /// <summary>Creates a new object that is a copy of the current instance.</summary>
    /// <returns>A new object that is a copy of this instance.</returns>
    public override ValueWrapper Clone() {
        NumericSetting copy = new NumericSetting();
        copy.Amount(amount);
        // The runtime type travels with the copy as well as the amount.
        copy.SetRuntimeType(GetRuntimeType());
        return copy;
    }

    /// <summary>Copies the value from another wrapper into this instance.</summary>
    /// <param name="other">The other instance from which the value is to be copied into this instance.</param>
    public override ValueWrapper Combine(ValueWrapper other) {
        // This is set before the kind is checked. An unsupported kind throws with the runtime type
        // already replaced and the amount unchanged.
        SetRuntimeType(other.GetRuntimeType());
        int num = other.GetKind();
        // Each kind code is assumed to match the wrapper's concrete type. A mismatch throws
        // InvalidCastException.
        switch (num)
        {
            case 8:
                Amount(((NumericSetting)other).Amount());
                break;
            case 12:
                Amount(((ByteValue)other).GetValue9());
                break;
            case 1:
                Amount(((NullVariant)other).bue());
                break;
            case 13:
                Amount(((Int64Value)other).GetValue8());
                break;
            case 17:
                Amount(((SByteValue)other).GetValue7());
                break;
            case 16:
                Amount(((UShortValue)other).Value());
                break;
            case 3:
                Amount(((UInt32Value)other).GetValue6());
                break;
            case 14:
                Amount(((ValueHolder)other).GetValue3());
                break;
            case 7:
                Amount(((AngleSetting)other).ajy());
                break;
            case 22:
                Amount(((SignedValue)other).bqr());
                break;
            case 26:
                Amount(((LengthSetting)other).boe());
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
        return this;
    }
}
