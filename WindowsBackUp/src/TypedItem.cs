using System;

/// <summary>
/// Subclasses hold the value itself; this base records only its Type.
/// </summary>
internal abstract class TypedItem : UnsupportedPropertyBase
{
	private Type _valueType;

	public abstract object GetValue5();

	public abstract void SetValue2(object value);

	public abstract bool IsCompatibleWith(TypedItem that);

	public Type ValueType()
	{
		return _valueType;
	}

	public void ValueType(Type type)
	{
		_valueType = type;
	}
}
