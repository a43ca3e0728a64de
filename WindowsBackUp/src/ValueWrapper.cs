/*
 * Wraps an arbitrary value in a ValueWrapper subclass chosen from the code of its normalized type.
 * Each wrapper carries an integer kind fixed at construction and an optional value type. Create is
 * the entry point: it passes existing wrappers through, builds a fitting wrapper and then stores
 * the value in it.
 */
using System;

internal abstract class ValueWrapper
{
	private readonly int kind;

	private Type valueType;

	public abstract object GetValue();

	public abstract void SetValue(object value);

	public abstract ValueWrapper Merge(ValueWrapper other);

	public abstract ValueWrapper Clone();

	protected ValueWrapper(int kind)
	{
		this.kind = kind;
	}

	public int GetKind()
	{
		return kind;
	}

	public Type GetValueType()
	{
		return valueType;
	}

	public void SetValueType(Type type)
	{
		valueType = type;
	}

	public static ValueWrapper Create(object value, Type type)
	{
		// An argument that is already a wrapper is returned as is, so wrapping twice never nests.
		ValueWrapper result = value as ValueWrapper;
		if (result != null)
		{
			return result;
		}
		// With no type given, the type is taken from the value; a null value with no type yields
		// an empty BoolVariant.
		if (type == null)
		{
			if (value == null)
			{
				return new BoolVariant();
			}
			type = value.GetType();
		}
		type = BasicReflection.NormalizeType(type);
		int typeCode = BasicReflection.GetTypeCode(type);
		switch (typeCode)
		{
		case 10:
			result = new TextSetting();
			break;
		case 8:
			result = new NumericValue();
			break;
		case 22:
			result = new Amount();
			break;
		case 15:
			result = new BoxedByte();
			break;
		case 6:
			result = new IntValueAccessor();
			break;
		case 14:
			result = new UnsignedVariant();
			break;
		case 3:
			result = new BoxedChar();
			break;
		case 16:
			result = new BoxedUInt32();
			break;
		case 13:
			result = new LongValue();
			break;
		case 1:
			result = new BoxedBoolean();
			break;
		case 26:
			result = new BoxedSingle();
			break;
		case 12:
			result = new ByteValueNode();
			break;
		case 17:
			result = new SByteValue();
			break;
		case 0:
			result = new BoxedIntPtr();
			break;
		case 20:
			result = new BoxedUIntPtr();
			break;
		case 7:
			result = new BoolVariant();
			// The runtime type is recorded only when it is more specific than object.
			if (value != null && value.GetType() != BasicReflection.ObjectType)
			{
				result.SetValueType(value.GetType());
			}
			break;
		case 9:
			result = new TimeSpanValueAccessor();
			break;
		case 19:
		{
			// Enums return early. A non-null value is converted with Enum.ToObject. A null value
			// becomes a default instance, or, for a type nested in an open generic, the result of
			// parsing a resource string.
			Enum enumValue = ((value == null) ? ((!type.IsNested || !type.DeclaringType.ContainsGenericParameters) ? ((Enum)Activator.CreateInstance(type)) : ((Enum)Enum.Parse(type, StringResources.Get(1380001782)))) : ((Enum)Enum.ToObject(type, value)));
			return new BoxedObject(enumValue);
		}
		case 5:
		{
			BoolVariant variant = new BoolVariant();
			variant.SetValueType(type);
			result = variant;
			break;
		}
		case 25:
			// A null value becomes a new instance of the type, except for string. A value of
			// another type goes through Convert.ChangeType, and if that throws, the original value
			// is stored unchanged.
			if (value == null)
			{
				if (type != BasicReflection.StringType)
				{
					value = Activator.CreateInstance(type);
				}
			}
			else if (value.GetType() != type)
			{
				try
				{
					value = Convert.ChangeType(value, type);
				}
				catch
				{
				}
			}
			return new ObjectValue(value);
		case 2:
		case 4:
		case 11:
		case 18:
		case 21:
		case 23:
		case 24:
		default:
			result = new BoolVariant();
			break;
		}
		// A null value is never set, so the wrapper keeps its default.
		if (value != null)
		{
			result.SetValue(value);
		}
		return result;
	}
}
