/*
 * Refers to one element of an array by holding the array and an index vector. GetItem and SetItem
 * read and write that element through Array.GetValue and Array.SetValue, so arrays of any rank
 * work when the index count matches the rank.
 */
using System;

/// <summary>
/// 数组元素值
/// </summary>
internal sealed class IndexedArrayValue : l
{
    private Array _array;
    private int[] _indices;

    /// <summary>
    /// 目标数组
    /// </summary>
    /// <returns></returns>
    public Array GetValues()
    {
        return _array;
    }

    /// <summary>
    /// 目标数组
    /// </summary>
    public void SetValues(Array value)
    {
        _array = value;
    }

    /// <summary>
    /// 元素索引
    /// </summary>
    /// <returns></returns>
    public int[] GetIndices()
    {
        return _indices;
    }

    /// <summary>
    /// 元素索引
    /// </summary>
    public void SetIndices(int[] value)
    {
        _indices = value;
    }

    public override object GetItem()
    {
        Array values = GetValues();
        return values.GetValue(GetIndices());
    }

    public override void SetItem(object value)
    {
        Array values = GetValues();
        values.SetValue(value, GetIndices());
    }

    /// <summary>
    /// The copy holds the same array and index array objects, so both refer to the same element.
    /// </summary>
    public override ValueWrapper CreateCopy()
    {
        IndexedArrayValue copy = new IndexedArrayValue();
        copy.SetValues(GetValues());
        copy.SetIndices(GetIndices());
        copy.ace(ace());
        copy.SetValueType(GetValueType());
        return copy;
    }

    /// <summary>
    /// Takes the other value's type first, then throws ArgumentOutOfRangeException unless its kind
    /// is 11, so the type has already changed when it throws.
    /// </summary>
    public override ValueWrapper AssignFrom(ValueWrapper value)
    {
        SetValueType(value.GetValueType());
        if (value.GetKind() != 11)
        {
            throw new ArgumentOutOfRangeException();
        }

        IndexedArrayValue other = (IndexedArrayValue)value;
        SetValues(other.GetValues());
        SetIndices(other.GetIndices());
        ace(other.ace());
        return this;
    }

    /// <summary>
    /// Equal only when both hold the very same array object; the index vectors are then compared by
    /// le.ckh.
    /// </summary>
    public override bool ValueEquals(l value)
    {
        IndexedArrayValue other = (IndexedArrayValue)value;
        if (GetValues() != other.GetValues())
        {
            return false;
        }

        return le.ckh(GetIndices(), other.GetIndices());
    }
}
