using System;

/// <summary>
/// A 32-bit integer operand. The reads convert as C#'s unchecked casts do.
/// </summary>
public class Int32Value : Operand
{
    public Int32Value(int value)
        : base(value)
    {
    }

    public override TypeCode GetTypeCode()
    {
        return TypeCode.Int32;
    }

    public override int AsInt32()
    {
        return (int)GetValue();
    }

    public override uint AsUInt32()
    {
        return (uint)AsInt32();
    }

    public override long AsInt64()
    {
        return AsInt32();
    }

    public override ulong AsUInt64()
    {
        return (ulong)AsInt32();
    }

    public override float AsSingle()
    {
        return AsInt32();
    }

    public override double AsDouble()
    {
        return AsInt32();
    }

    // The same bits read as unsigned, so -1 resolves to 4294967295.
    public override Operand Resolve()
    {
        return new DoubleOperand(AsUInt32());
    }
}
