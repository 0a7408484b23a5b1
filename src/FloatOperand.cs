/*
 * Holds a float for the evaluator: the type code is Single, and every other read converts the
 * result of AsSingle, which unboxes the stored value.
 */
using System;

/// <summary>
/// A 32-bit floating operand. The reads convert as C#'s unchecked casts do.
/// </summary>
public class FloatOperand : Operand
{
    public FloatOperand(float value)
        : base(value)
    {
    }

    public override TypeCode GetTypeCode()
    {
        return TypeCode.Single;
    }

    public override int AsInt32()
    {
        return (int)AsSingle();
    }

    public override uint AsUInt32()
    {
        return (uint)AsSingle();
    }

    public override long AsInt64()
    {
        return (long)AsSingle();
    }

    public override ulong AsUInt64()
    {
        return (ulong)AsSingle();
    }

    public override float AsSingle()
    {
        return (float)GetValue();
    }

    public override double AsDouble()
    {
        // Widening to double is exact, so 2.5f reads as 2.5.
        return AsSingle();
    }
}
