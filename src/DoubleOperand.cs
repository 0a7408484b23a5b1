/*
 * Holds a double for the evaluator: the type code is Double, and every integer or Single read
 * casts the result of AsDouble, which unboxes the stored value.
 */
using System;

/// <summary>
/// A 64-bit floating operand. The reads convert as C#'s unchecked casts do.
/// </summary>
public class DoubleOperand : Operand
{
    public DoubleOperand(double value)
        : base(value)
    {
    }

    public override TypeCode GetTypeCode()
    {
        return TypeCode.Double;
    }

    public override int AsInt32()
    {
        // Truncates toward zero, so 2.5 reads as 2 and -2.5 as -2.
        return (int)AsDouble();
    }

    public override uint AsUInt32()
    {
        return (uint)AsDouble();
    }

    public override long AsInt64()
    {
        return (long)AsDouble();
    }

    public override ulong AsUInt64()
    {
        return (ulong)AsDouble();
    }

    public override float AsSingle()
    {
        return (float)AsDouble();
    }

    public override double AsDouble()
    {
        return (double)GetValue();
    }
}
