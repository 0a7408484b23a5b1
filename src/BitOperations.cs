/*
 * Binary arithmetic on Operand values: subtraction, multiplication, division, remainder and
 * exclusive-or. Each method picks a result type code, from GetResultTypeCode or, in Remainder,
 * from the left operand alone. It reads both operands at that width, as signed or unsigned
 * according to the flag, and wraps the result in a new Int32Value, Int64Value, FloatOperand,
 * DoubleOperand or PointerValue. Subtract and Multiply can evaluate in a checked context, so
 * overflow raises OverflowException instead of wrapping. Type codes without a case throw
 * InvalidOperationException.
 */
using System;
using System.Reflection;

public partial class BitOperations
{
    /// <summary>
    /// Besides the numeric cases, the UInt32 and UInt64 result codes turn the integer difference
    /// into an address boxed with an operand's pointer type. The unsafe modifier is needed for
    /// ToPointer.
    /// </summary>
    private unsafe Operand Subtract(Operand left, Operand right, bool checkOverflow, bool unsigned)
    {
        TypeCode type = GetResultTypeCode(left, right);
        switch (type)
        {
            case TypeCode.Int32:
            {
                int result;
                if (unsigned)
                {
                    uint x = left.AsUInt32();
                    uint y = right.AsUInt32();
                    // The checked keyword covers only the subtraction, not the cast to int. For x
                    // = 1 and y = 2, the unchecked path gives 0xFFFFFFFF, which the cast makes -1,
                    // while the checked path throws.
                    result = checkOverflow ? (int)checked(x - y) : (int)(x - y);
                }
                else
                {
                    int x = left.AsInt32();
                    int y = right.AsInt32();
                    // Signed overflow differs from unsigned: int.MinValue - 1 throws when checked
                    // and otherwise wraps to int.MaxValue, whereas 0 - 1 is fine here but
                    // overflows on the unsigned path.
                    result = checkOverflow ? checked(x - y) : x - y;
                }
                return new Int32Value(result);
            }
            case TypeCode.Int64:
            {
                long result;
                if (unsigned)
                {
                    ulong x = left.AsUInt64();
                    ulong y = right.AsUInt64();
                    result = checkOverflow ? (long)checked(x - y) : (long)(x - y);
                }
                else
                {
                    long x = left.AsInt64();
                    long y = right.AsInt64();
                    result = checkOverflow ? checked(x - y) : x - y;
                }
                return new Int64Value(result);
            }
            case TypeCode.Single:
            {
                // For floating types the unsigned flag only routes each operand through Resolve
                // before conversion. checkOverflow has no effect, because float subtraction
                // produces infinity instead of throwing.
                float x = (unsigned ? left.Resolve() : left).AsSingle();
                float y = (unsigned ? right.Resolve() : right).AsSingle();
                return new FloatOperand(x - y);
            }
            case TypeCode.Double:
            {
                double x = (unsigned ? left.Resolve() : left).AsDouble();
                double y = (unsigned ? right.Resolve() : right).AsDouble();
                return new DoubleOperand(x - y);
            }
            case TypeCode.UInt32:
            {
                int difference;
                if (unsigned)
                {
                    uint x = left.AsUInt32();
                    uint y = right.AsUInt32();
                    difference = checkOverflow ? (int)checked(x - y) : (int)(x - y);
                }
                else
                {
                    int x = left.AsInt32();
                    int y = right.AsInt32();
                    difference = checkOverflow ? checked(x - y) : x - y;
                }
                // Whichever operand carries the result type code is taken as the pointer source,
                // so if left differs, right is used. The cast throws InvalidCastException if that
                // operand is not a PointerValue.
                PointerValue source = left.GetTypeCode() != type ? (PointerValue)right : (PointerValue)left;
                // The int constructor sign-extends, so a difference of -4 becomes an address with
                // all high bits set in a 64-bit process.
                IntPtr address = new IntPtr(difference);
                object boxed = Pointer.Box(address.ToPointer(), source.GetPointerType());
                return new PointerValue(boxed, source.GetPointerType());
            }
            case TypeCode.UInt64:
            {
                long difference;
                if (unsigned)
                {
                    ulong x = left.AsUInt64();
                    ulong y = right.AsUInt64();
                    difference = checkOverflow ? (long)checked(x - y) : (long)(x - y);
                }
                else
                {
                    long x = left.AsInt64();
                    long y = right.AsInt64();
                    difference = checkOverflow ? checked(x - y) : x - y;
                }
                PointerValue source = left.GetTypeCode() != type ? (PointerValue)right : (PointerValue)left;
                // On a 32-bit process the long constructor throws OverflowException when the
                // difference lies outside the int range.
                IntPtr address = new IntPtr(difference);
                object boxed = Pointer.Box(address.ToPointer(), source.GetPointerType());
                return new PointerValue(boxed, source.GetPointerType());
            }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Follows the same type dispatch and overflow rules as Subtract but has no pointer cases, so
    /// UInt32 and UInt64 codes fall through to the exception.
    /// </summary>
    private Operand Multiply(Operand left, Operand right, bool checkOverflow, bool unsigned)
    {
        TypeCode type = GetResultTypeCode(left, right);
        switch (type)
        {
            case TypeCode.Int32:
            {
                int result;
                if (unsigned)
                {
                    uint x = left.AsUInt32();
                    uint y = right.AsUInt32();
                    // For example, 65536u * 65536u is 2^32: unchecked it wraps to 0, and checked
                    // it throws OverflowException.
                    result = checkOverflow ? (int)checked(x * y) : (int)(x * y);
                }
                else
                {
                    int x = left.AsInt32();
                    int y = right.AsInt32();
                    result = checkOverflow ? checked(x * y) : x * y;
                }
                return new Int32Value(result);
            }
            case TypeCode.Int64:
            {
                long result;
                if (unsigned)
                {
                    ulong x = left.AsUInt64();
                    ulong y = right.AsUInt64();
                    result = checkOverflow ? (long)checked(x * y) : (long)(x * y);
                }
                else
                {
                    long x = left.AsInt64();
                    long y = right.AsInt64();
                    result = checkOverflow ? checked(x * y) : x * y;
                }
                return new Int64Value(result);
            }
            case TypeCode.Single:
            {
                float x = (unsigned ? left.Resolve() : left).AsSingle();
                float y = (unsigned ? right.Resolve() : right).AsSingle();
                return new FloatOperand(x * y);
            }
            case TypeCode.Double:
            {
                double x = (unsigned ? left.Resolve() : left).AsDouble();
                double y = (unsigned ? right.Resolve() : right).AsDouble();
                return new DoubleOperand(x * y);
            }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// No overflow flag is taken. Integer division by zero throws DivideByZeroException, and signed
    /// int.MinValue / -1 throws OverflowException. Floating division by zero yields infinity or NaN
    /// instead.
    /// </summary>
    private Operand Divide(Operand left, Operand right, bool unsigned)
    {
        TypeCode type = GetResultTypeCode(left, right);
        switch (type)
        {
            case TypeCode.Int32:
            {
                int result;
                if (unsigned)
                {
                    uint x = left.AsUInt32();
                    uint y = right.AsUInt32();
                    // Reading the bits as unsigned changes the quotient: the pattern for -2
                    // divided by 2 gives 0x7FFFFFFF here, but -1 on the signed path.
                    result = (int)(x / y);
                }
                else
                {
                    int x = left.AsInt32();
                    int y = right.AsInt32();
                    result = x / y;
                }
                return new Int32Value(result);
            }
            case TypeCode.Int64:
            {
                long result;
                if (unsigned)
                {
                    ulong x = left.AsUInt64();
                    ulong y = right.AsUInt64();
                    result = (long)(x / y);
                }
                else
                {
                    long x = left.AsInt64();
                    long y = right.AsInt64();
                    result = x / y;
                }
                return new Int64Value(result);
            }
            case TypeCode.Single:
            {
                float x = (unsigned ? left.Resolve() : left).AsSingle();
                float y = (unsigned ? right.Resolve() : right).AsSingle();
                return new FloatOperand(x / y);
            }
            case TypeCode.Double:
            {
                double x = (unsigned ? left.Resolve() : left).AsDouble();
                double y = (unsigned ? right.Resolve() : right).AsDouble();
                return new DoubleOperand(x / y);
            }
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// The type comes from the left operand only, so the right operand is read at the left's width
    /// whatever its own type. Floating and pointer codes throw.
    /// </summary>
    private Operand Remainder(Operand left, Operand right, bool unsigned)
    {
        TypeCode type = left.GetTypeCode();
        switch (type)
        {
            case TypeCode.Int32:
                if (unsigned)
                {
                    uint x = left.AsUInt32();
                    uint y = right.AsUInt32();
                    // For the bit patterns of -7 and 3, this unsigned path computes 4294967289 % 3
                    // = 0.
                    return new Int32Value((int)(x % y));
                }
                // A signed remainder takes the dividend's sign, so -7 % 3 is -1. A zero divisor
                // throws DivideByZeroException on either path.
                return new Int32Value(left.AsInt32() % right.AsInt32());
            case TypeCode.Int64:
                if (unsigned)
                {
                    ulong x = left.AsUInt64();
                    ulong y = right.AsUInt64();
                    return new Int64Value((long)(x % y));
                }
                return new Int64Value(left.AsInt64() % right.AsInt64());
            default:
                throw new InvalidOperationException();
        }
    }

    private Operand ExclusiveOr(Operand left, Operand right)
    {
        TypeCode type = GetResultTypeCode(left, right);
        switch (type)
        {
            case TypeCode.Int32:
                return new Int32Value(left.AsInt32() ^ right.AsInt32());
            case TypeCode.Int64:
                return new Int64Value(left.AsInt64() ^ right.AsInt64());
            case TypeCode.Single:
                // Floating operands are not read at all: the result is NaN when IntPtr.Size is 4
                // and zero otherwise, so it depends on the process bitness.
                return new FloatOperand(IntPtr.Size == 4 ? float.NaN : 0f);
            case TypeCode.Double:
                return new DoubleOperand(IntPtr.Size == 4 ? double.NaN : 0d);
            default:
                throw new InvalidOperationException();
        }
    }
}
