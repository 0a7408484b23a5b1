using System;

/// <summary>
/// A 64-bit integer operand. The reads convert as C#'s unchecked casts do.
/// </summary>
public class Int64Value : Operand
{
    public Int64Value(long value)
        : base(value)
    {
    }

    public override TypeCode GetTypeCode()
    {
        return TypeCode.Int64;
    }

    public override int AsInt32()
    {
        return (int)AsInt64();
    }

    public override uint AsUInt32()
    {
        return (uint)AsInt64();
    }

    public override long AsInt64()
    {
        return (long)GetValue();
    }

    public override ulong AsUInt64()
    {
        return (ulong)AsInt64();
    }

    public override float AsSingle()
    {
        return AsInt64();
    }

    public override double AsDouble()
    {
        return AsInt64();
    }

    // The same bits read as unsigned, so -1 resolves to 18446744073709551615.
    public override Operand Resolve()
    {
        return new DoubleOperand(AsUInt64());
    }
}
