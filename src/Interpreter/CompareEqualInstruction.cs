/*
 * Implements an equality opcode: it pops the right operand, then the left, pushes an int 1 or 0,
 * and advances the instruction pointer by one. For numeric and boolean pairs, the right value is
 * converted to the left value's type, which is picked by a chain of type tests where the first
 * match wins. NaN on either side of a float or double comparison gives 0. Other pairs count as
 * equal only when both values are null.
 */
namespace Interpreter
{
    using System;

    public class CompareEqualInstruction : VmOpcodeHandler
    {

        public override string GetOpName()
        {
            return this.GetType().Name;
        }

        public override void Execute(VirtualMachine vmContext, Instruction instruction, out ExecutionState state)
        {
            // The top of the stack is the right operand, so the left operand was pushed first.
            StackValue right = vmContext.EvalStack.Pop();
            StackValue left = vmContext.EvalStack.Pop();
            EvalStack stack = vmContext.EvalStack;

            if ((left.IsNumeric() || left.IsBoolean()) && (right.IsNumeric() || right.IsBoolean()))
            {
                // Int16 is tested before the Int32 and Int64 cases, so a short left with a long
                // right converts the right to short: 3 against 3L pushes 1, while 70000L makes
                // Convert.ToInt16 throw OverflowException.
                if (left.IsInt16())
                {
                    stack.Push((short)left.GetValue() == System.Convert.ToInt16(right.GetValue()) ? 1 : 0);
                }
                else if (left.IsInt32() && right.IsInt32())
                {
                    stack.Push((int)left.GetValue() == (int)right.GetValue() ? 1 : 0);
                }
                else if ((left.IsInt64() || left.IsInt32()) && (right.IsInt64() || right.IsInt32()))
                {
                    stack.Push(System.Convert.ToInt64(left.GetValue()) == System.Convert.ToInt64(right.GetValue()) ? 1 : 0);
                }
                else if (left.IsUInt16())
                {
                    stack.Push((ushort)left.GetValue() == System.Convert.ToUInt16(right.GetValue()) ? 1 : 0);
                }
                else if (left.IsUInt32())
                {
                    stack.Push((uint)left.GetValue() == System.Convert.ToUInt32(right.GetValue()) ? 1 : 0);
                }
                else if (left.IsUInt64())
                {
                    stack.Push((ulong)left.GetValue() == System.Convert.ToUInt64(right.GetValue()) ? 1 : 0);
                }
                else if (left.IsDouble())
                {
                    // NaN is checked explicitly so the result is 0 whenever either side is NaN,
                    // even NaN against NaN.
                    if (System.Double.IsNaN((double)left.GetValue()) || System.Double.IsNaN(System.Convert.ToDouble(right.GetValue())))
                    {
                        stack.Push(0);
                    }
                    else
                    {
                        stack.Push((double)left.GetValue() == System.Convert.ToDouble(right.GetValue()) ? 1 : 0);
                    }
                }
                else if (left.IsByte())
                {
                    stack.Push((byte)left.GetValue() == System.Convert.ToByte(right.GetValue()) ? 1 : 0);
                }
                else if (left.IsDecimal())
                {
                    stack.Push((decimal)left.GetValue() == System.Convert.ToDecimal(right.GetValue()) ? 1 : 0);
                }
                else if (left.IsSByte())
                {
                    stack.Push((sbyte)left.GetValue() == System.Convert.ToSByte(right.GetValue()) ? 1 : 0);
                }
                else if (left.IsSingle())
                {
                    if (System.Single.IsNaN((float)left.GetValue()) || System.Single.IsNaN(System.Convert.ToSingle(right.GetValue())))
                    {
                        stack.Push(0);
                    }
                    else
                    {
                        stack.Push((float)left.GetValue() == System.Convert.ToSingle(right.GetValue()) ? 1 : 0);
                    }
                }
                else if (left.IsChar())
                {
                    stack.Push((char)left.GetValue() == System.Convert.ToChar(right.GetValue()) ? 1 : 0);
                }
                else if (left.IsBoolean())
                {
                    // Booleans convert to byte, with true as 1 and false as 0, so true against an
                    // int 1 pushes 1.
                    stack.Push(System.Convert.ToByte(left.GetValue()) == System.Convert.ToByte(right.GetValue()) ? 1 : 0);
                }
                else if (left.GetValue() == right.GetValue())
                {
                    stack.Push(1);
                }
                else
                {
                    stack.Push(0);
                }
            }
            else if (left.GetValue() == null && right.GetValue() == null)
            {
                stack.Push(1);
            }
            else
            {
                stack.Push(0);
            }

            state = ExecutionState.Continue;
            vmContext.InstructionPointer++;
        }
    }
}
