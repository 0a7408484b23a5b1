using System;

/// <summary>
/// An operand value. Used as it is, it stands for an object reference (or null); the numeric
/// operands derive from it and give its number reads.
/// </summary>
public class Operand
{
    private readonly object value;

    public Operand(object value)
    {
        this.value = value;
    }

    public object GetValue()
    {
        return value;
    }

    public virtual TypeCode GetTypeCode()
    {
        return TypeCode.Object;
    }

    // An object reference holds no number, so every read throws.
    public virtual int AsInt32()
    {
        throw new InvalidOperationException();
    }

    public virtual uint AsUInt32()
    {
        throw new InvalidOperationException();
    }

    public virtual long AsInt64()
    {
        throw new InvalidOperationException();
    }

    public virtual ulong AsUInt64()
    {
        throw new InvalidOperationException();
    }

    public virtual float AsSingle()
    {
        throw new InvalidOperationException();
    }

    public virtual double AsDouble()
    {
        throw new InvalidOperationException();
    }

    /// <summary>
    /// The unsigned reading, as conv.r.un gives it: integers override this, everything else is
    /// already what it resolves to.
    /// </summary>
    public virtual Operand Resolve()
    {
        return this;
    }
}
