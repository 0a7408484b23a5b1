/*
 * Unit tests that run BitOperations.Evaluate through one helper and check each result's type code
 * and boxed value together. The cases cover wrapping against checked arithmetic, signed against
 * unsigned readings of the same bits, the wider operand deciding the result type, shift counts,
 * comparisons of numbers, references and null, and pointer subtraction on boxed int* addresses.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

public unsafe class BitOperationsTests
{
    private static Operand Evaluate(OpCode opCode, Operand left, Operand right)
    {
        return new BitOperations().Evaluate(opCode, left, right);
    }

    // The boxed value's own type tells Int32 from Int64 and Single from Double.
    private static void AssertResult(TypeCode typeCode, object value, Operand result)
    {
        Assert.Equal(typeCode, result.GetTypeCode());
        Assert.Equal(value, result.GetValue());
    }

    private static PointerValue IntPointer(long address)
    {
        // The address is only boxed, never dereferenced, and the pointer tests check that results
        // keep int*.
        return new PointerValue(Pointer.Box((void*)address, typeof(int*)), typeof(int*));
    }

    [Fact]
    public void SubtractsWrappingOrChecked()
    {
        // Int64 against Int32 yields Int64, so 9 - 2 gives 7L.
        AssertResult(TypeCode.Int32, -1, Evaluate(OpCodes.Sub, new Int32Value(1), new Int32Value(2)));
        AssertResult(TypeCode.Int64, 7L, Evaluate(OpCodes.Sub, new Int64Value(9), new Int32Value(2)));
        // int.MinValue - 1 leaves the signed range, and unsigned 1 - 2 goes below zero.
        Assert.Throws<OverflowException>(() => Evaluate(OpCodes.Sub_Ovf, new Int32Value(int.MinValue), new Int32Value(1)));
        Assert.Throws<OverflowException>(() => Evaluate(OpCodes.Sub_Ovf_Un, new Int32Value(1), new Int32Value(2)));
    }

    [Fact]
    public void MultipliesAndKeepsSinglePrecision()
    {
        // 65536 * 65536 is 2^32, whose low 32 bits are zero, so mul gives 0 and mul.ovf throws.
        AssertResult(TypeCode.Int32, 0, Evaluate(OpCodes.Mul, new Int32Value(65536), new Int32Value(65536)));
        Assert.Throws<OverflowException>(() => Evaluate(OpCodes.Mul_Ovf, new Int32Value(65536), new Int32Value(65536)));
        // Read unsigned, -1L is 2^64 - 1, so doubling it overflows.
        Assert.Throws<OverflowException>(() => Evaluate(OpCodes.Mul_Ovf_Un, new Int64Value(-1), new Int64Value(2)));
        AssertResult(TypeCode.Single, 3f, Evaluate(OpCodes.Mul, new FloatOperand(1.5f), new FloatOperand(2f)));
        AssertResult(TypeCode.Double, 3d, Evaluate(OpCodes.Mul, new DoubleOperand(1.5), new Int32Value(2)));
    }

    [Fact]
    public void DividesAndTakesRemainders()
    {
        // div truncates -1 / 2 to 0, while div.un reads -1 as 4294967295, which halves to
        // int.MaxValue.
        AssertResult(TypeCode.Int32, 0, Evaluate(OpCodes.Div, new Int32Value(-1), new Int32Value(2)));
        AssertResult(TypeCode.Int32, int.MaxValue, Evaluate(OpCodes.Div_Un, new Int32Value(-1), new Int32Value(2)));
        AssertResult(TypeCode.Single, 1.25f, Evaluate(OpCodes.Div, new FloatOperand(2.5f), new Int32Value(2)));
        // Signed remainder takes the dividend's sign, so -7 rem 2 = -1; read unsigned, -7 is odd,
        // leaving 1.
        AssertResult(TypeCode.Int32, -1, Evaluate(OpCodes.Rem, new Int32Value(-7), new Int32Value(2)));
        AssertResult(TypeCode.Int32, 1, Evaluate(OpCodes.Rem_Un, new Int32Value(-7), new Int32Value(2)));
        AssertResult(TypeCode.Int64, 1L, Evaluate(OpCodes.Rem_Un, new Int64Value(-7), new Int64Value(2)));
    }

    [Fact]
    public void ZeroDivisorAndMinValueOverMinusOneThrow()
    {
        // long.MinValue / -1 throws because +2^63 does not fit, while Double division by zero
        // gives infinity rather than an exception.
        Assert.Throws<DivideByZeroException>(() => Evaluate(OpCodes.Div, new Int32Value(1), new Int32Value(0)));
        Assert.Throws<DivideByZeroException>(() => Evaluate(OpCodes.Rem_Un, new Int64Value(1), new Int64Value(0)));
        Assert.Throws<OverflowException>(() => Evaluate(OpCodes.Div, new Int64Value(long.MinValue), new Int64Value(-1)));
        AssertResult(TypeCode.Double, double.PositiveInfinity, Evaluate(OpCodes.Div, new DoubleOperand(1), new DoubleOperand(0)));
    }

    [Fact]
    public void NegatesLeftOnly()
    {
        AssertResult(TypeCode.Int32, -5, Evaluate(OpCodes.Neg, new Int32Value(5), null));
        AssertResult(TypeCode.Single, -2.5f, Evaluate(OpCodes.Neg, new FloatOperand(2.5f), null));
    }

    [Fact]
    public void AppliesBitwiseOperators()
    {
        // 12 is 1100 and 10 is 1010, so and gives 1000 = 8, or gives 1110 = 14 and xor gives 0110
        // = 6; not 0 sets every bit.
        AssertResult(TypeCode.Int32, 8, Evaluate(OpCodes.And, new Int32Value(12), new Int32Value(10)));
        AssertResult(TypeCode.Int32, 14, Evaluate(OpCodes.Or, new Int32Value(12), new Int32Value(10)));
        AssertResult(TypeCode.Int64, 6L, Evaluate(OpCodes.Xor, new Int64Value(12), new Int32Value(10)));
        AssertResult(TypeCode.Int32, -1, Evaluate(OpCodes.Not, new Int32Value(0), null));
        // Floating operands ignore their values: zero in a 64-bit process.
        AssertResult(TypeCode.Double, IntPtr.Size == 4 ? double.NaN : 0d, Evaluate(OpCodes.Xor, new DoubleOperand(1.5), new FloatOperand(2f)));
    }

    [Fact]
    public void ShiftsWithMaskedCounts()
    {
        // Counts are masked to the width: 33 & 31 = 1 gives 1 << 1 = 2, and 65 & 63 = 1 shifts
        // all-ones right once, unsigned.
        AssertResult(TypeCode.Int32, 2, Evaluate(OpCodes.Shl, new Int32Value(1), new Int32Value(33)));
        // shr copies the sign bit, while shr.un shifts in zero: 0xFFFFFFF8 >> 1 = 0x7FFFFFFC.
        AssertResult(TypeCode.Int32, -4, Evaluate(OpCodes.Shr, new Int32Value(-8), new Int32Value(1)));
        AssertResult(TypeCode.Int32, 2147483644, Evaluate(OpCodes.Shr_Un, new Int32Value(-8), new Int32Value(1)));
        AssertResult(TypeCode.Int64, long.MaxValue, Evaluate(OpCodes.Shr_Un, new Int64Value(-1), new Int32Value(65)));
    }

    [Fact]
    public void ComparesNumbersInTheWiderType()
    {
        // Read unsigned, -1 is the largest value, so clt.un gives 0 and cgt.un on Int64 -1 gives
        // 1.
        AssertResult(TypeCode.Int32, 1, Evaluate(OpCodes.Clt, new Int32Value(-1), new Int32Value(1)));
        AssertResult(TypeCode.Int32, 0, Evaluate(OpCodes.Clt_Un, new Int32Value(-1), new Int32Value(1)));
        AssertResult(TypeCode.Int32, 1, Evaluate(OpCodes.Cgt_Un, new Int64Value(-1), new Int32Value(1)));
        // 2L equals 2, and 2.5 exceeds 2, once both are read in the wider type.
        AssertResult(TypeCode.Int32, 1, Evaluate(OpCodes.Ceq, new Int64Value(2), new Int32Value(2)));
        AssertResult(TypeCode.Int32, 1, Evaluate(OpCodes.Cgt, new DoubleOperand(2.5), new Int32Value(2)));
        AssertResult(TypeCode.Int32, 0, Evaluate(OpCodes.Cgt, new FloatOperand(2f), new FloatOperand(2f)));
    }

    [Fact]
    public void ComparesReferencesAndNull()
    {
        Operand first = new Operand(new object());
        Operand second = new Operand(new object());
        Operand none = new Operand(null);
        // A reference equals itself, two distinct ones are unequal, and signed cgt on them gives
        // 0.
        AssertResult(TypeCode.Int32, 1, Evaluate(OpCodes.Ceq, first, first));
        AssertResult(TypeCode.Int32, 0, Evaluate(OpCodes.Ceq, first, second));
        AssertResult(TypeCode.Int32, 0, Evaluate(OpCodes.Cgt, first, second));
        // cgt.un gives 1 for a non-null left against another reference or against null, and clt
        // puts null below a reference.
        AssertResult(TypeCode.Int32, 1, Evaluate(OpCodes.Cgt_Un, first, second));
        AssertResult(TypeCode.Int32, 1, Evaluate(OpCodes.Cgt_Un, first, none));
        AssertResult(TypeCode.Int32, 1, Evaluate(OpCodes.Clt, none, first));
        AssertResult(TypeCode.Int32, 1, Evaluate(OpCodes.Ceq, none, new Operand(null)));
    }

    [Fact]
    public void UnsignedFloatArithmeticReadsIntegersAsUnsigned()
    {
        // sub.ovf.un reads Int32 -1 as 4294967295 before the Single subtraction, while sub.ovf
        // keeps -1; the Double product with 2^64 - 1 does not throw.
        Operand result = Evaluate(OpCodes.Sub_Ovf_Un, new Int32Value(-1), new FloatOperand(1f));
        AssertResult(TypeCode.Single, 4294967295f - 1f, result);
        AssertResult(TypeCode.Single, -2f, Evaluate(OpCodes.Sub_Ovf, new Int32Value(-1), new FloatOperand(1f)));
        AssertResult(TypeCode.Double, 18446744073709551615d * 2, Evaluate(OpCodes.Mul_Ovf_Un, new Int64Value(-1), new DoubleOperand(2)));
    }

    [Fact]
    public void SubtractsFromPointersKeepingTheirType()
    {
        // 0x1010 - 0x10 = 0x1000, and with the pointer on the right, 0x2000 - 0x1010 = 0xFF0; both
        // results keep int*.
        PointerValue pointer = IntPointer(0x1010);
        PointerValue lower = Assert.IsType<PointerValue>(Evaluate(OpCodes.Sub, pointer, new Int64Value(0x10)));
        Assert.Equal(0x1000L, lower.AsInt64());
        Assert.Equal(typeof(int*), lower.GetPointerType());
        PointerValue mirrored = Assert.IsType<PointerValue>(Evaluate(OpCodes.Sub, new Int64Value(0x2000), pointer));
        Assert.Equal(0xFF0L, mirrored.AsInt64());
        Assert.Equal(typeof(int*), mirrored.GetPointerType());
    }

    [Fact]
    public void PointerSubtractionChecksOverflowOnlyWhenAsked()
    {
        PointerValue pointer = IntPointer(0x1010);
        // 0x1010 - 0x2000 reads back as -0xFF0 through Int64, while sub.ovf.un throws because the
        // unsigned difference would be negative.
        PointerValue wrapped = Assert.IsType<PointerValue>(Evaluate(OpCodes.Sub, pointer, new Int64Value(0x2000)));
        Assert.Equal(-0xFF0L, wrapped.AsInt64());
        Assert.Throws<OverflowException>(() => Evaluate(OpCodes.Sub_Ovf_Un, pointer, new Int64Value(0x2000)));
    }

    [Fact]
    public void OpcodesAndOperandsWithoutABranchThrow()
    {
        Operand reference = new Operand(new object());
        // add has no case in Evaluate, and each of the others pairs an opcode with a reference,
        // with a floating value for rem, not or shl, or with a pointer for mul.
        Assert.Throws<InvalidOperationException>(() => Evaluate(OpCodes.Add, new Int32Value(1), new Int32Value(2)));
        Assert.Throws<InvalidOperationException>(() => Evaluate(OpCodes.Sub, reference, new Int32Value(1)));
        Assert.Throws<InvalidOperationException>(() => Evaluate(OpCodes.Or, new Int32Value(1), reference));
        Assert.Throws<InvalidOperationException>(() => Evaluate(OpCodes.Rem, new DoubleOperand(1), new Int32Value(2)));
        Assert.Throws<InvalidOperationException>(() => Evaluate(OpCodes.Not, new FloatOperand(1f), null));
        Assert.Throws<InvalidOperationException>(() => Evaluate(OpCodes.Shl, new DoubleOperand(1), new Int32Value(1)));
        Assert.Throws<InvalidOperationException>(() => Evaluate(OpCodes.Mul, IntPointer(0x1010), new Int64Value(2)));
    }
}
