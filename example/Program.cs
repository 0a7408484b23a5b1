using System;
using System.Globalization;
using System.Reflection;
using System.Reflection.Emit;

/// <summary>
/// Evaluates one IL opcode on operands read from the command line and prints the result's type
/// code and value, for example `sub.ovf.un 1 2` or `mul 1.5f 2f`.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2 || args.Length > 3)
        {
            Console.WriteLine("usage: <opcode> <left> [<right>]");
            return 1;
        }
        FieldInfo field = Array.Find(typeof(OpCodes).GetFields(), f => ((OpCode)f.GetValue(null)).Name == args[0]);
        if (field == null)
        {
            Console.WriteLine("unknown opcode: " + args[0]);
            return 1;
        }
        Operand left = Read(args[1]);
        // not and neg take no right operand.
        Operand right = args.Length > 2 ? Read(args[2]) : null;
        if (left == null || (args.Length > 2 && right == null))
        {
            Console.WriteLine("cannot read operand: " + (left == null ? args[1] : args[2]));
            return 1;
        }
        try
        {
            Operand result = new BitOperations().Evaluate((OpCode)field.GetValue(null), left, right);
            Console.WriteLine(result.GetTypeCode() + " " + Convert.ToString(result.GetValue(), CultureInfo.InvariantCulture));
            return 0;
        }
        catch (Exception e)
        {
            Console.WriteLine(e.GetType().Name + ": " + e.Message);
            return 1;
        }
    }

    // 5 is Int32, 5L Int64, 2.5f Single, 2.5 Double; null and obj are references. Anything else
    // gives null.
    private static Operand Read(string text)
    {
        CultureInfo invariant = CultureInfo.InvariantCulture;
        if (text == "null")
        {
            return new Operand(null);
        }
        if (text == "obj")
        {
            return new Operand(new object());
        }
        if (text.EndsWith("L") && long.TryParse(text.Substring(0, text.Length - 1), NumberStyles.Integer, invariant, out long int64))
        {
            return new Int64Value(int64);
        }
        if (text.EndsWith("f") && float.TryParse(text.Substring(0, text.Length - 1), NumberStyles.Float, invariant, out float single))
        {
            return new FloatOperand(single);
        }
        if (int.TryParse(text, NumberStyles.Integer, invariant, out int int32))
        {
            return new Int32Value(int32);
        }
        if (double.TryParse(text, NumberStyles.Float, invariant, out double value))
        {
            return new DoubleOperand(value);
        }
        return null;
    }
}
