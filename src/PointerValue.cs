using System;
using System.Reflection;

/// <summary>
/// A native pointer operand: a boxed System.Reflection.Pointer and the pointer's type. Its type
/// code is the unsigned integer of the process's pointer size, which is how Subtract tells
/// pointer arithmetic from integer arithmetic.
/// </summary>
public unsafe class PointerValue : Operand
{
    private readonly Type pointerType;

    public PointerValue(object boxed, Type pointerType)
        : base(boxed)
    {
        this.pointerType = pointerType;
    }

    public Type GetPointerType()
    {
        return pointerType;
    }

    public override TypeCode GetTypeCode()
    {
        return IntPtr.Size == 4 ? TypeCode.UInt32 : TypeCode.UInt64;
    }

    // Every number read gives the address.
    public override int AsInt32()
    {
        return (int)AsUInt64();
    }

    public override uint AsUInt32()
    {
        return (uint)AsUInt64();
    }

    public override long AsInt64()
    {
        return (long)AsUInt64();
    }

    public override ulong AsUInt64()
    {
        return (ulong)Pointer.Unbox(GetValue());
    }
}
