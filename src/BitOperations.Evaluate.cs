using System;
using System.Reflection.Emit;

public partial class BitOperations
{
    /// <summary>
    /// Evaluates one IL arithmetic, bitwise, shift or comparison opcode. not and neg read only
    /// left. Any other opcode throws InvalidOperationException.
    /// </summary>
    public Operand Evaluate(OpCode opCode, Operand left, Operand right)
    {
        // OpCode values are not constants, but their IL names are.
        switch (opCode.Name)
        {
            case "sub":
                return Subtract(left, right, false, false);
            case "sub.ovf":
                return Subtract(left, right, true, false);
            case "sub.ovf.un":
                return Subtract(left, right, true, true);
            case "mul":
                return Multiply(left, right, false, false);
            case "mul.ovf":
                return Multiply(left, right, true, false);
            case "mul.ovf.un":
                return Multiply(left, right, true, true);
            case "div":
                return Divide(left, right, false);
            case "div.un":
                return Divide(left, right, true);
            case "rem":
                return Remainder(left, right, false);
            case "rem.un":
                return Remainder(left, right, true);
            case "and":
                return BitwiseAnd(left, right);
            case "or":
                return BitwiseOr(left, right);
            case "xor":
                return ExclusiveOr(left, right);
            case "not":
                return BitwiseNot(left);
            case "neg":
                return Negate(left);
            case "shl":
                return ShiftLeft(left, right);
            case "shr":
                return ShiftRight(left, right, false);
            case "shr.un":
                return ShiftRight(left, right, true);
            // The fallback answers for two distinct non-null references: they are unequal, and
            // cgt.un is IL's "reference is not null" test.
            case "ceq":
                return new Int32Value(Compare(left, right, false, 1) == 0 ? 1 : 0);
            case "cgt":
                return new Int32Value(Compare(left, right, false, 0) == 1 ? 1 : 0);
            case "cgt.un":
                return new Int32Value(Compare(left, right, true, 1) == 1 ? 1 : 0);
            case "clt":
                return new Int32Value(Compare(left, right, false, 0) == -1 ? 1 : 0);
            case "clt.un":
                return new Int32Value(Compare(left, right, true, 0) == -1 ? 1 : 0);
            default:
                throw new InvalidOperationException();
        }
    }

    /// <summary>
    /// Object when either operand is an object reference, which no arithmetic takes; otherwise the
    /// wider type wins, in TypeCode's order Int32, UInt32 (pointer), Int64, UInt64 (pointer),
    /// Single, Double.
    /// </summary>
    private TypeCode GetResultTypeCode(Operand left, Operand right)
    {
        TypeCode leftType = left.GetTypeCode();
        TypeCode rightType = right.GetTypeCode();
        if (leftType == TypeCode.Object || rightType == TypeCode.Object)
        {
            return TypeCode.Object;
        }
        return leftType > rightType ? leftType : rightType;
    }
}
