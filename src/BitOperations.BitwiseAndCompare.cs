/*
 * Evaluates bitwise, shift, negation and comparison operations on Operand values and wraps each
 * result in a new Int32Value, Int64Value, FloatOperand or DoubleOperand. OR and AND take a shared
 * result width from GetResultTypeCode. The unary and shift methods switch on the single value's
 * own type code. Compare works out its own widest common type. Any type code a method does not
 * handle throws InvalidOperationException.
 */
using System;

public partial class BitOperations
{
	private Operand BitwiseOr(Operand left, Operand right)
	{
		switch (GetResultTypeCode(left, right))
		{
			case TypeCode.Int32:
				// Both operands are converted to the common width before combining, so an Int32
				// mixed with an Int64 is widened and yields an Int64Value.
				return new Int32Value(left.AsInt32() | right.AsInt32());
			case TypeCode.Int64:
				return new Int64Value(left.AsInt64() | right.AsInt64());
			case TypeCode.Single:
				return new FloatOperand(IntPtr.Size == 4 ? float.NaN : 0f);
			case TypeCode.Double:
				return new DoubleOperand(IntPtr.Size == 4 ? double.NaN : 0d);
			default:
				throw new InvalidOperationException();
		}
	}

	private Operand BitwiseAnd(Operand left, Operand right)
	{
		switch (GetResultTypeCode(left, right))
		{
			case TypeCode.Int32:
				return new Int32Value(left.AsInt32() & right.AsInt32());
			case TypeCode.Int64:
				return new Int64Value(left.AsInt64() & right.AsInt64());
			case TypeCode.Single:
				return new FloatOperand(IntPtr.Size == 4 ? float.NaN : 0f);
			case TypeCode.Double:
				return new DoubleOperand(IntPtr.Size == 4 ? double.NaN : 0d);
			default:
				throw new InvalidOperationException();
		}
	}

	/// <summary>
	/// Compare tests the operand types in a fixed order (Object, Double, Single, Int64, Int32) and
	/// converts both sides to the first type either operand has. With isUnsigned, integers are
	/// reinterpreted as unsigned, so Int32 -1 becomes 4294967295 and compares above 1.
	/// </summary>
	private int Compare(Operand left, Operand right, bool isUnsigned, int fallbackResult)
	{
		int result = fallbackResult;
		TypeCode leftType = left.GetTypeCode();
		TypeCode rightType = right.GetTypeCode();
		// For object operands only reference equality and null are decided: null sorts below any
		// non-null value. Two distinct non-null objects leave result at fallbackResult.
		if (leftType == TypeCode.Object || rightType == TypeCode.Object)
		{
			object leftValue = left.GetValue();
			object rightValue = right.GetValue();
			if (leftValue == rightValue)
			{
				return 0;
			}
			if (rightValue == null)
			{
				return 1;
			}
			if (leftValue == null)
			{
				return -1;
			}
		}
		else if (leftType == TypeCode.Double || rightType == TypeCode.Double)
		{
			result = left.AsDouble().CompareTo(right.AsDouble());
		}
		else if (leftType == TypeCode.Single || rightType == TypeCode.Single)
		{
			result = left.AsSingle().CompareTo(right.AsSingle());
		}
		else if (leftType == TypeCode.Int64 || rightType == TypeCode.Int64)
		{
			if (isUnsigned)
			{
				result = left.AsUInt64().CompareTo(right.AsUInt64());
			}
			else
			{
				result = left.AsInt64().CompareTo(right.AsInt64());
			}
		}
		else if (leftType == TypeCode.Int32 || rightType == TypeCode.Int32)
		{
			if (isUnsigned)
			{
				result = left.AsUInt32().CompareTo(right.AsUInt32());
			}
			else
			{
				result = left.AsInt32().CompareTo(right.AsInt32());
			}
		}
		// The result is clamped to -1, 0 or 1. A fallbackResult of 5 is returned as 1.
		if (result < 0)
		{
			result = -1;
		}
		else if (result > 0)
		{
			result = 1;
		}
		return result;
	}

	private Operand BitwiseNot(Operand value)
	{
		switch (value.GetTypeCode())
		{
			case TypeCode.Int32:
				return new Int32Value(~value.AsInt32());
			case TypeCode.Int64:
				return new Int64Value(~value.AsInt64());
			default:
				throw new InvalidOperationException();
		}
	}

	private Operand Negate(Operand value)
	{
		switch (value.GetTypeCode())
		{
			case TypeCode.Int32:
				return new Int32Value(-value.AsInt32());
			case TypeCode.Int64:
				return new Int64Value(-value.AsInt64());
			case TypeCode.Single:
				return new FloatOperand(-value.AsSingle());
			case TypeCode.Double:
				return new DoubleOperand(-value.AsDouble());
			default:
				throw new InvalidOperationException();
		}
	}

	private Operand ShiftRight(Operand value, Operand shift, bool isUnsigned)
	{
		switch (value.GetTypeCode())
		{
			case TypeCode.Int32:
				if (isUnsigned)
				{
					// An unsigned shift fills the top bits with zeros. Shifting -8 right by 1
					// gives 0x7FFFFFFC here, but -4 on the signed path. The shift count is masked,
					// so 33 acts as 1.
					return new Int32Value((int)(value.AsUInt32() >> (shift.AsInt32() & 31)));
				}
				return new Int32Value(value.AsInt32() >> (shift.AsInt32() & 31));
			case TypeCode.Int64:
				if (isUnsigned)
				{
					// The 64-bit paths mask the shift count with 63, so counts from 0 to 63 are
					// used as given.
					return new Int64Value((long)(value.AsUInt64() >> (shift.AsInt32() & 63)));
				}
				return new Int64Value(value.AsInt64() >> (shift.AsInt32() & 63));
			default:
				throw new InvalidOperationException();
		}
	}

	private Operand ShiftLeft(Operand value, Operand shift)
	{
		switch (value.GetTypeCode())
		{
			case TypeCode.Int32:
				// Masking the count with 31 means a shift of 32 becomes 0 and returns the value
				// unchanged.
				return new Int32Value(value.AsInt32() << (shift.AsInt32() & 31));
			case TypeCode.Int64:
				return new Int64Value(value.AsInt64() << (shift.AsInt32() & 63));
			default:
				throw new InvalidOperationException();
		}
	}
}
