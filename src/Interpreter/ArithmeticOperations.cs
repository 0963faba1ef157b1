/*
 * Implements the multiply, remainder and subtract opcodes as three VmOpcodeHandler subclasses with
 * the same structure, differing only in the operator. Execute pops the right operand and then the
 * left from vmContext.EvalStack. It chooses one of four variants from Flags bit 8 (checked
 * arithmetic) and bit 4 (unsigned result), and dispatches on the left operand's type alone,
 * forcing the right operand to that type with Convert. It then pushes one result, sets Continue
 * and increments InstructionPointer, and any exception skips those last two steps. Convert's range
 * checks apply whether or not bit 8 is set, so a right operand outside the left type's range
 * throws in every variant.
 */
using System;

namespace Interpreter
{
    /// <summary>
    /// 乘法指令
    /// </summary>
    public class MultiplyOperation : VmOpcodeHandler
    {
        /// <summary>
        /// 获取指令名称。
        /// </summary>
        public override string GetOpName()
        {
            // Returns the runtime type name, so this handler reports "MultiplyOperation" and a
            // derived class reports its own name.
            return GetType().Name;
        }

        /// <summary>
        /// 代码入口。
        /// </summary>
        /// <param name="vmContext">虚拟机上下文。</param>
        /// <param name="instruction">要执行的指令。</param>
        /// <param name="state">虚拟机的状态。</param>
        public override void Execute(VirtualMachine vmContext, Instruction instruction, out ExecutionState state)
        {
            // Both operands are removed before any type test. An unsupported type or an overflow
            // exception therefore leaves the stack two values shorter, with nothing pushed.
            StackValue b = vmContext.EvalStack.Pop();
            // a is the left operand, the value pushed before b. Multiplication is commutative, but
            // operand order still decides the branch: an Int32 3 under a double 2.5 converts 2.5
            // to 2 and pushes Int32 6, while the same values pushed the other way give double 7.5.
            // Under bits 8 and 4, checked covers the whole expression in the Int32 and Int64
            // branches, so the signed product is checked before the unsigned cast: int.MaxValue *
            // 2 throws even though 4294967294 would fit in a uint.
            StackValue a = vmContext.EvalStack.Pop();
            // Bit 8 of Flags selects the checked variants, where integer results that do not fit
            // throw OverflowException instead of wrapping. Bit 4 is tested separately, so all four
            // combinations are handled.
            if ((instruction.Flags & 8) != 0)
            {
                // Bit 4 selects unsigned results for the signed integer types. In this checked
                // path, an Int32 product of -3 * 2 = -6 has no uint value and throws
                // OverflowException.
                if ((instruction.Flags & 4) != 0)
                {
                    // Only the left operand's type picks the branch. The right operand is forced
                    // to that type through Convert, which throws OverflowException when the value
                    // does not fit, as for 3000000000L in the Int32 branch. Convert rounds
                    // fractions to even, so an Int32 7 times a double 2.5 gives 7 * 2 = 14.
                    if (a.IsInt16())
                        vmContext.EvalStack.Push(checked((ushort)(((short)a.GetValue()) * (Convert.ToInt16(b.GetValue())))));
                    else if (a.IsInt32())
                        vmContext.EvalStack.Push(checked((uint)((int)a.GetValue() * Convert.ToInt32(b.GetValue()))));
                    else if (a.IsInt64())
                        vmContext.EvalStack.Push(checked((ulong)((long)a.GetValue() * Convert.ToInt64(b.GetValue()))));
                    else if (a.IsUInt16())
                        vmContext.EvalStack.Push(checked((ushort)(((ushort)a.GetValue()) * (Convert.ToUInt16(b.GetValue())))));
                    else if (a.IsUInt32())
                        vmContext.EvalStack.Push(checked((uint)a.GetValue() * Convert.ToUInt32(b.GetValue())));
                    else if (a.IsUInt64())
                        vmContext.EvalStack.Push(checked((ulong)a.GetValue() * Convert.ToUInt64(b.GetValue())));
                    else if (a.IsDouble())
                        vmContext.EvalStack.Push((double)a.GetValue() * Convert.ToDouble(b.GetValue()));
                    else if (a.IsByte())
                        vmContext.EvalStack.Push(checked((byte)(((byte)a.GetValue()) * (Convert.ToByte(b.GetValue())))));
                    else if (a.IsDecimal())
                        vmContext.EvalStack.Push((((decimal)a.GetValue()) * (Convert.ToDecimal(b.GetValue()))));
                    else if (a.IsSByte())
                        vmContext.EvalStack.Push(checked((byte)(((sbyte)a.GetValue()) * (Convert.ToSByte(b.GetValue())))));
                    else if (a.IsSingle())
                        vmContext.EvalStack.Push((float)a.GetValue() * Convert.ToSingle(b.GetValue()));
                    else if (a.IsChar())
                        vmContext.EvalStack.Push(checked((char)(((char)a.GetValue()) * (Convert.ToChar(b.GetValue())))));
                    else
                        throw new InvalidOperationException("unsupport operation!");
                }
                else
                {
                    // Byte, sbyte, short, ushort and char operands are promoted to int before
                    // multiplying, so the cast back is where checked detects overflow: a byte 200
                    // * 2 = 400 throws. The double, float and decimal branches are the same in all
                    // four variants. Floating overflow gives Infinity, and decimal throws
                    // OverflowException on overflow in any context.
                    if (a.IsInt16())
                        vmContext.EvalStack.Push(checked((short)(((short)a.GetValue()) * (Convert.ToInt16(b.GetValue())))));
                    else if (a.IsInt32())
                        vmContext.EvalStack.Push(checked((int)a.GetValue() * Convert.ToInt32(b.GetValue())));
                    else if (a.IsInt64())
                        vmContext.EvalStack.Push(checked((long)a.GetValue() * Convert.ToInt64(b.GetValue())));
                    else if (a.IsUInt16())
                        vmContext.EvalStack.Push(checked((ushort)(((ushort)a.GetValue()) * (Convert.ToUInt16(b.GetValue())))));
                    else if (a.IsUInt32())
                        vmContext.EvalStack.Push(checked((uint)a.GetValue() * Convert.ToUInt32(b.GetValue())));
                    else if (a.IsUInt64())
                        vmContext.EvalStack.Push(checked((ulong)a.GetValue() * Convert.ToUInt64(b.GetValue())));
                    else if (a.IsDouble())
                        vmContext.EvalStack.Push((double)a.GetValue() * Convert.ToDouble(b.GetValue()));
                    else if (a.IsByte())
                        vmContext.EvalStack.Push(checked((byte)(((byte)a.GetValue()) * (Convert.ToByte(b.GetValue())))));
                    else if (a.IsDecimal())
                        vmContext.EvalStack.Push((((decimal)a.GetValue()) * (Convert.ToDecimal(b.GetValue()))));
                    else if (a.IsSByte())
                        vmContext.EvalStack.Push(checked((sbyte)(((sbyte)a.GetValue()) * (Convert.ToSByte(b.GetValue())))));
                    else if (a.IsSingle())
                        vmContext.EvalStack.Push((float)a.GetValue() * Convert.ToSingle(b.GetValue()));
                    else if (a.IsChar())
                        vmContext.EvalStack.Push(checked((char)(((char)a.GetValue()) * (Convert.ToChar(b.GetValue())))));
                    else
                        throw new InvalidOperationException("unsupport operation!");
                }
            }
            else
            {
                // Without bit 8, integer results wrap to the target width. An Int32 int.MaxValue *
                // 2 gives -2, and a byte 200 * 2 = 400 becomes 144.
                if ((instruction.Flags & 4) != 0)
                {
                    // The unsigned conversion keeps the bit pattern, so an Int32 product of -6 is
                    // pushed as 4294967290.
                    if (a.IsInt16())
                        vmContext.EvalStack.Push(((ushort)(((short)a.GetValue()) * (Convert.ToInt16(b.GetValue())))));
                    else if (a.IsInt32())
                        vmContext.EvalStack.Push(((uint)((int)a.GetValue() * Convert.ToInt32(b.GetValue()))));
                    else if (a.IsInt64())
                        vmContext.EvalStack.Push(((ulong)((long)a.GetValue() * Convert.ToInt64(b.GetValue()))));
                    else if (a.IsUInt16())
                        vmContext.EvalStack.Push(((ushort)(((ushort)a.GetValue()) * (Convert.ToUInt16(b.GetValue())))));
                    else if (a.IsUInt32())
                        vmContext.EvalStack.Push(((uint)a.GetValue() * Convert.ToUInt32(b.GetValue())));
                    else if (a.IsUInt64())
                        vmContext.EvalStack.Push(((ulong)a.GetValue() * Convert.ToUInt64(b.GetValue())));
                    else if (a.IsDouble())
                        vmContext.EvalStack.Push((double)a.GetValue() * Convert.ToDouble(b.GetValue()));
                    else if (a.IsByte())
                        vmContext.EvalStack.Push(((byte)(((byte)a.GetValue()) * (Convert.ToByte(b.GetValue())))));
                    else if (a.IsDecimal())
                        vmContext.EvalStack.Push((((decimal)a.GetValue()) * (Convert.ToDecimal(b.GetValue()))));
                    else if (a.IsSByte())
                        vmContext.EvalStack.Push(((byte)(((sbyte)a.GetValue()) * (Convert.ToSByte(b.GetValue())))));
                    else if (a.IsSingle())
                        vmContext.EvalStack.Push((float)a.GetValue() * Convert.ToSingle(b.GetValue()));
                    else if (a.IsChar())
                        vmContext.EvalStack.Push(((char)(((char)a.GetValue()) * (Convert.ToChar(b.GetValue())))));
                    else
                        throw new InvalidOperationException("unsupport operation!");
                }
                else
                {
                    // The UInt16, UInt32, UInt64 and Byte branches match those under bit 4, so
                    // that flag changes nothing for types that are already unsigned.
                    if (a.IsInt16())
                        vmContext.EvalStack.Push(((short)(((short)a.GetValue()) * (Convert.ToInt16(b.GetValue())))));
                    else if (a.IsInt32())
                        vmContext.EvalStack.Push(((int)a.GetValue() * Convert.ToInt32(b.GetValue())));
                    else if (a.IsInt64())
                        vmContext.EvalStack.Push(((long)a.GetValue() * Convert.ToInt64(b.GetValue())));
                    else if (a.IsUInt16())
                        vmContext.EvalStack.Push(((ushort)(((ushort)a.GetValue()) * (Convert.ToUInt16(b.GetValue())))));
                    else if (a.IsUInt32())
                        vmContext.EvalStack.Push(((uint)a.GetValue() * Convert.ToUInt32(b.GetValue())));
                    else if (a.IsUInt64())
                        vmContext.EvalStack.Push(((ulong)a.GetValue() * Convert.ToUInt64(b.GetValue())));
                    else if (a.IsDouble())
                        vmContext.EvalStack.Push((double)a.GetValue() * Convert.ToDouble(b.GetValue()));
                    else if (a.IsByte())
                        vmContext.EvalStack.Push(((byte)(((byte)a.GetValue()) * (Convert.ToByte(b.GetValue())))));
                    else if (a.IsDecimal())
                        vmContext.EvalStack.Push((((decimal)a.GetValue()) * (Convert.ToDecimal(b.GetValue()))));
                    else if (a.IsSByte())
                        vmContext.EvalStack.Push(((sbyte)(((sbyte)a.GetValue()) * (Convert.ToSByte(b.GetValue())))));
                    else if (a.IsSingle())
                        vmContext.EvalStack.Push((float)a.GetValue() * Convert.ToSingle(b.GetValue()));
                    else if (a.IsChar())
                        vmContext.EvalStack.Push(((char)(((char)a.GetValue()) * (Convert.ToChar(b.GetValue())))));
                    else
                        throw new InvalidOperationException("unsupport operation!");
                }
            }

            // Each branch either pushes exactly one value or throws, so a completed instruction
            // leaves the stack one entry shorter: two popped, one pushed. The pushed type follows
            // the branch. With bit 4, a Short product becomes UInt16, an SByte product becomes
            // Byte, and Int32 or Int64 products become UInt32 or UInt64. Double, Single, Decimal
            // and Char results keep their type in all four variants, and unsigned types stay as
            // they are.
            state = ExecutionState.Continue;  // 指定虚拟机，现在开始执行下一条指令了。
            // This line is reached only when no exception was thrown. A failing operation leaves
            // InstructionPointer on the failing instruction, with its operands already popped.
            vmContext.InstructionPointer++;
        }
    }

    /// <summary>
    /// 取余指令
    /// </summary>
    public class RemainderOperation : VmOpcodeHandler
    {
        /// <summary>
        /// 获取指令名称。
        /// </summary>
        public override string GetOpName()
        {
            // Returns the runtime type name, here "RemainderOperation".
            return GetType().Name;
        }

        /// <summary>
        /// 代码入口。
        /// </summary>
        /// <param name="vmContext">虚拟机上下文。</param>
        /// <param name="instruction">要执行的指令。</param>
        /// <param name="state">虚拟机的状态。</param>
        public override void Execute(VirtualMachine vmContext, Instruction instruction, out ExecutionState state)
        {
            // The divisor is on top of the stack and is popped first. With 7 pushed before 3 the
            // result is 7 % 3 = 1; swapping the two pops would give 3 % 7 = 3.
            StackValue b = vmContext.EvalStack.Pop();
            // a is the dividend, and its type alone chooses the branch, with the divisor converted
            // to it first. That conversion can change the result: an Int32 10 with a double
            // divisor 3.5 converts the divisor to 4, because Convert rounds half to even, and
            // pushes 10 % 4 = 2. A double 10 would give 10 % 3.5 = 3. A double divisor 0.4 becomes
            // Int32 0 and throws DivideByZeroException. A divisor of 70000 for an Int16 dividend
            // throws OverflowException from Convert before any remainder is taken.
            StackValue a = vmContext.EvalStack.Pop();

            // The result takes the sign of the dividend: -7 % 3 gives -1, and 7 % -3 gives 1.
            if ((instruction.Flags & 8) != 0)
            {
                // A zero divisor throws DivideByZeroException for the integer and decimal types in
                // every variant. Double and float give NaN instead.
                if ((instruction.Flags & 4) != 0)
                {
                    // In this checked unsigned path, a negative remainder such as the Int32 -7 % 3
                    // = -1 has no uint value and throws OverflowException.
                    if (a.IsInt16())
                        vmContext.EvalStack.Push(checked((ushort)(((short)a.GetValue()) % (Convert.ToInt16(b.GetValue())))));
                    else if (a.IsInt32())
                        vmContext.EvalStack.Push(checked((uint)((int)a.GetValue() % Convert.ToInt32(b.GetValue()))));
                    else if (a.IsInt64())
                        vmContext.EvalStack.Push(checked((ulong)((long)a.GetValue() % Convert.ToInt64(b.GetValue()))));
                    else if (a.IsUInt16())
                        vmContext.EvalStack.Push(checked((ushort)(((ushort)a.GetValue()) % (Convert.ToUInt16(b.GetValue())))));
                    else if (a.IsUInt32())
                        vmContext.EvalStack.Push(checked((uint)a.GetValue() % Convert.ToUInt32(b.GetValue())));
                    else if (a.IsUInt64())
                        vmContext.EvalStack.Push(checked((ulong)a.GetValue() % Convert.ToUInt64(b.GetValue())));
                    else if (a.IsDouble())
                        vmContext.EvalStack.Push((double)a.GetValue() % Convert.ToDouble(b.GetValue()));
                    else if (a.IsByte())
                        vmContext.EvalStack.Push(checked((byte)(((byte)a.GetValue()) % (Convert.ToByte(b.GetValue())))));
                    else if (a.IsDecimal())
                        vmContext.EvalStack.Push((((decimal)a.GetValue()) % (Convert.ToDecimal(b.GetValue()))));
                    else if (a.IsSByte())
                        vmContext.EvalStack.Push(checked((byte)(((sbyte)a.GetValue()) % (Convert.ToSByte(b.GetValue())))));
                    else if (a.IsSingle())
                        vmContext.EvalStack.Push((float)a.GetValue() % Convert.ToSingle(b.GetValue()));
                    else if (a.IsChar())
                        vmContext.EvalStack.Push(checked((char)(((char)a.GetValue()) % (Convert.ToChar(b.GetValue())))));
                    else
                        throw new InvalidOperationException("unsupport operation!");
                }
                else
                {
                    // A remainder's magnitude is below the divisor's and no larger than the
                    // dividend's. Narrowing the promoted Int16 and SByte results back to short or
                    // sbyte therefore always fits, and checked changes nothing for them: -7 % 3
                    // pushes short -1 here, just as in the unchecked signed branch. An
                    // OverflowException here can come from Convert, as with an SByte dividend and
                    // a divisor of 200. The unsigned branches give the same results as in the
                    // bit-4 branch above, since a remainder of unsigned values is never negative.
                    if (a.IsInt16())
                        vmContext.EvalStack.Push(checked((short)(((short)a.GetValue()) % (Convert.ToInt16(b.GetValue())))));
                    else if (a.IsInt32())
                        vmContext.EvalStack.Push(checked((int)a.GetValue() % Convert.ToInt32(b.GetValue())));
                    else if (a.IsInt64())
                        vmContext.EvalStack.Push(checked((long)a.GetValue() % Convert.ToInt64(b.GetValue())));
                    else if (a.IsUInt16())
                        vmContext.EvalStack.Push(checked((ushort)(((ushort)a.GetValue()) % (Convert.ToUInt16(b.GetValue())))));
                    else if (a.IsUInt32())
                        vmContext.EvalStack.Push(checked((uint)a.GetValue() % Convert.ToUInt32(b.GetValue())));
                    else if (a.IsUInt64())
                        vmContext.EvalStack.Push(checked((ulong)a.GetValue() % Convert.ToUInt64(b.GetValue())));
                    else if (a.IsDouble())
                        vmContext.EvalStack.Push((double)a.GetValue() % Convert.ToDouble(b.GetValue()));
                    else if (a.IsByte())
                        vmContext.EvalStack.Push(checked((byte)(((byte)a.GetValue()) % (Convert.ToByte(b.GetValue())))));
                    else if (a.IsDecimal())
                        vmContext.EvalStack.Push((((decimal)a.GetValue()) % (Convert.ToDecimal(b.GetValue()))));
                    else if (a.IsSByte())
                        vmContext.EvalStack.Push(checked((sbyte)(((sbyte)a.GetValue()) % (Convert.ToSByte(b.GetValue())))));
                    else if (a.IsSingle())
                        vmContext.EvalStack.Push((float)a.GetValue() % Convert.ToSingle(b.GetValue()));
                    else if (a.IsChar())
                        vmContext.EvalStack.Push(checked((char)(((char)a.GetValue()) % (Convert.ToChar(b.GetValue())))));
                    else
                        throw new InvalidOperationException("unsupport operation!");
                }
            }
            else
            {
                // Without bit 8, that same Int32 remainder of -1 is pushed under bit 4 as uint
                // 4294967295.
                if ((instruction.Flags & 4) != 0)
                {
                    // Negative remainders are reinterpreted in the unsigned type: an Int16 -7 % 3
                    // = -1 becomes UInt16 65535, an SByte -7 % 3 becomes Byte 255, and an Int32 -8
                    // % 3 = -2 becomes 4294967294. Non-negative remainders keep their value, so 7
                    // % 3 is pushed as an unsigned 1. The UInt16, UInt32, UInt64, Byte, Char,
                    // Double, Single and Decimal branches produce the same values and types as in
                    // the unchecked signed branch below.
                    if (a.IsInt16())
                        vmContext.EvalStack.Push(((ushort)(((short)a.GetValue()) % (Convert.ToInt16(b.GetValue())))));
                    else if (a.IsInt32())
                        vmContext.EvalStack.Push(((uint)((int)a.GetValue() % Convert.ToInt32(b.GetValue()))));
                    else if (a.IsInt64())
                        vmContext.EvalStack.Push(((ulong)((long)a.GetValue() % Convert.ToInt64(b.GetValue()))));
                    else if (a.IsUInt16())
                        vmContext.EvalStack.Push(((ushort)(((ushort)a.GetValue()) % (Convert.ToUInt16(b.GetValue())))));
                    else if (a.IsUInt32())
                        vmContext.EvalStack.Push(((uint)a.GetValue() % Convert.ToUInt32(b.GetValue())));
                    else if (a.IsUInt64())
                        vmContext.EvalStack.Push(((ulong)a.GetValue() % Convert.ToUInt64(b.GetValue())));
                    else if (a.IsDouble())
                        vmContext.EvalStack.Push((double)a.GetValue() % Convert.ToDouble(b.GetValue()));
                    else if (a.IsByte())
                        vmContext.EvalStack.Push(((byte)(((byte)a.GetValue()) % (Convert.ToByte(b.GetValue())))));
                    else if (a.IsDecimal())
                        vmContext.EvalStack.Push((((decimal)a.GetValue()) % (Convert.ToDecimal(b.GetValue()))));
                    else if (a.IsSByte())
                        vmContext.EvalStack.Push(((byte)(((sbyte)a.GetValue()) % (Convert.ToSByte(b.GetValue())))));
                    else if (a.IsSingle())
                        vmContext.EvalStack.Push((float)a.GetValue() % Convert.ToSingle(b.GetValue()));
                    else if (a.IsChar())
                        vmContext.EvalStack.Push(((char)(((char)a.GetValue()) % (Convert.ToChar(b.GetValue())))));
                    else
                        throw new InvalidOperationException("unsupport operation!");
                }
                else
                {
                    // For byte, ushort and char the remainder is never larger than the dividend,
                    // so these casts never change the value.
                    if (a.IsInt16())
                        vmContext.EvalStack.Push(((short)(((short)a.GetValue()) % (Convert.ToInt16(b.GetValue())))));
                    else if (a.IsInt32())
                        vmContext.EvalStack.Push(((int)a.GetValue() % Convert.ToInt32(b.GetValue())));
                    else if (a.IsInt64())
                        vmContext.EvalStack.Push(((long)a.GetValue() % Convert.ToInt64(b.GetValue())));
                    else if (a.IsUInt16())
                        vmContext.EvalStack.Push(((ushort)(((ushort)a.GetValue()) % (Convert.ToUInt16(b.GetValue())))));
                    else if (a.IsUInt32())
                        vmContext.EvalStack.Push(((uint)a.GetValue() % Convert.ToUInt32(b.GetValue())));
                    else if (a.IsUInt64())
                        vmContext.EvalStack.Push(((ulong)a.GetValue() % Convert.ToUInt64(b.GetValue())));
                    else if (a.IsDouble())
                        vmContext.EvalStack.Push((double)a.GetValue() % Convert.ToDouble(b.GetValue()));
                    else if (a.IsByte())
                        vmContext.EvalStack.Push(((byte)(((byte)a.GetValue()) % (Convert.ToByte(b.GetValue())))));
                    else if (a.IsDecimal())
                        vmContext.EvalStack.Push((((decimal)a.GetValue()) % (Convert.ToDecimal(b.GetValue()))));
                    else if (a.IsSByte())
                        vmContext.EvalStack.Push(((sbyte)(((sbyte)a.GetValue()) % (Convert.ToSByte(b.GetValue())))));
                    else if (a.IsSingle())
                        vmContext.EvalStack.Push((float)a.GetValue() % Convert.ToSingle(b.GetValue()));
                    else if (a.IsChar())
                        vmContext.EvalStack.Push(((char)(((char)a.GetValue()) % (Convert.ToChar(b.GetValue())))));
                    else
                        throw new InvalidOperationException("unsupport operation!");
                }
            }

            // A completed remainder has replaced its two operands with one value. Under bit 4, the
            // Int16, Int32, Int64 and SByte branches push UInt16, UInt32, UInt64 and Byte, and
            // every other branch pushes the dividend's own type. A Char dividend 'z' (code 122)
            // with an Int32 divisor of 10 therefore computes 122 % 10 = 2 and pushes the char with
            // code 2, not an Int32 2.
            state = ExecutionState.Continue;  // 指定虚拟机，现在开始执行下一条指令了。
            // This line is reached only when no exception was thrown, so a zero divisor leaves
            // InstructionPointer on this instruction.
            vmContext.InstructionPointer++;
        }
    }

    /// <summary>
    /// 减法指令
    /// </summary>
    public class SubtractOperation : VmOpcodeHandler
    {
        /// <summary>
        /// 获取指令名称。
        /// </summary>
        public override string GetOpName()
        {
            // Returns the runtime type name, here "SubtractOperation".
            return GetType().Name;
        }

        /// <summary>
        /// 代码入口。
        /// </summary>
        /// <param name="vmContext">虚拟机上下文。</param>
        /// <param name="instruction">要执行的指令。</param>
        /// <param name="state">虚拟机的状态。</param>
        public override void Execute(VirtualMachine vmContext, Instruction instruction, out ExecutionState state)
        {
            // The subtrahend is on top of the stack and is popped first. With 10 pushed before 3
            // the result is 10 - 3 = 7; swapping the two pops would give -7.
            StackValue b = vmContext.EvalStack.Pop();
            // a is the minuend, and its type alone picks the branch, with b converted to it by
            // Convert. An Int32 10 under a double 2.6 converts 2.6 to 3 and pushes Int32 7. Pushed
            // the other way, the same values give double 2.6 - 10.0, about -7.4. For an Int16
            // minuend, a subtrahend of 40000 throws OverflowException from Convert in all four
            // variants, before any subtraction happens.
            StackValue a = vmContext.EvalStack.Pop();

            // With bit 8, a byte 3 - 5 = -2 throws OverflowException, and so does a uint 0 - 1.
            if ((instruction.Flags & 8) != 0)
            {
                // An Int32 difference of 2 - 5 = -3 has no uint value and throws OverflowException
                // here.
                if ((instruction.Flags & 4) != 0)
                {
                    // Checked covers the whole expression, so the Int32 and Int64 branches check
                    // the signed subtraction before the unsigned cast. Int32 int.MaxValue - (-1)
                    // throws even though 2147483648 would fit in a uint. A non-negative difference
                    // passes unchanged, so Int32 5 - 2 is pushed as UInt32 3. For SByte, -3 - 2 =
                    // -5 is computed as int and then throws when cast to Byte.
                    if (a.IsInt16())
                        vmContext.EvalStack.Push(checked((ushort)(((short)a.GetValue()) - (Convert.ToInt16(b.GetValue())))));
                    else if (a.IsInt32())
                        vmContext.EvalStack.Push(checked((uint)((int)a.GetValue() - Convert.ToInt32(b.GetValue()))));
                    else if (a.IsInt64())
                        vmContext.EvalStack.Push(checked((ulong)((long)a.GetValue() - Convert.ToInt64(b.GetValue()))));
                    else if (a.IsUInt16())
                        vmContext.EvalStack.Push(checked((ushort)(((ushort)a.GetValue()) - (Convert.ToUInt16(b.GetValue())))));
                    else if (a.IsUInt32())
                        vmContext.EvalStack.Push(checked((uint)a.GetValue() - Convert.ToUInt32(b.GetValue())));
                    else if (a.IsUInt64())
                        vmContext.EvalStack.Push(checked((ulong)a.GetValue() - Convert.ToUInt64(b.GetValue())));
                    else if (a.IsDouble())
                        vmContext.EvalStack.Push((double)a.GetValue() - Convert.ToDouble(b.GetValue()));
                    else if (a.IsByte())
                        vmContext.EvalStack.Push(checked((byte)(((byte)a.GetValue()) - (Convert.ToByte(b.GetValue())))));
                    else if (a.IsDecimal())
                        vmContext.EvalStack.Push((((decimal)a.GetValue()) - (Convert.ToDecimal(b.GetValue()))));
                    else if (a.IsSByte())
                        vmContext.EvalStack.Push(checked((byte)(((sbyte)a.GetValue()) - (Convert.ToSByte(b.GetValue())))));
                    else if (a.IsSingle())
                        vmContext.EvalStack.Push((float)a.GetValue() - Convert.ToSingle(b.GetValue()));
                    else if (a.IsChar())
                        vmContext.EvalStack.Push(checked((char)(((char)a.GetValue()) - (Convert.ToChar(b.GetValue())))));
                    else
                        throw new InvalidOperationException("unsupport operation!");
                }
                else
                {
                    // A signed checked difference outside the type's range throws; int.MinValue -
                    // 1 is an example.
                    if (a.IsInt16())
                        vmContext.EvalStack.Push(checked((short)(((short)a.GetValue()) - (Convert.ToInt16(b.GetValue())))));
                    else if (a.IsInt32())
                        vmContext.EvalStack.Push(checked((int)a.GetValue() - Convert.ToInt32(b.GetValue())));
                    else if (a.IsInt64())
                        vmContext.EvalStack.Push(checked((long)a.GetValue() - Convert.ToInt64(b.GetValue())));
                    else if (a.IsUInt16())
                        vmContext.EvalStack.Push(checked((ushort)(((ushort)a.GetValue()) - (Convert.ToUInt16(b.GetValue())))));
                    else if (a.IsUInt32())
                        vmContext.EvalStack.Push(checked((uint)a.GetValue() - Convert.ToUInt32(b.GetValue())));
                    else if (a.IsUInt64())
                        vmContext.EvalStack.Push(checked((ulong)a.GetValue() - Convert.ToUInt64(b.GetValue())));
                    else if (a.IsDouble())
                        vmContext.EvalStack.Push((double)a.GetValue() - Convert.ToDouble(b.GetValue()));
                    else if (a.IsByte())
                        vmContext.EvalStack.Push(checked((byte)(((byte)a.GetValue()) - (Convert.ToByte(b.GetValue())))));
                    else if (a.IsDecimal())
                        vmContext.EvalStack.Push((((decimal)a.GetValue()) - (Convert.ToDecimal(b.GetValue()))));
                    else if (a.IsSByte())
                        vmContext.EvalStack.Push(checked((sbyte)(((sbyte)a.GetValue()) - (Convert.ToSByte(b.GetValue())))));
                    else if (a.IsSingle())
                        vmContext.EvalStack.Push((float)a.GetValue() - Convert.ToSingle(b.GetValue()));
                    else if (a.IsChar())
                        vmContext.EvalStack.Push(checked((char)(((char)a.GetValue()) - (Convert.ToChar(b.GetValue())))));
                    else
                        throw new InvalidOperationException("unsupport operation!");
                }
            }
            else
            {
                // Without bit 8, differences wrap. A byte 3 - 5 gives 254, a ushort 1 - 2 gives
                // 65535, and a ulong 0 - 1 gives 18446744073709551615.
                if ((instruction.Flags & 4) != 0)
                {
                    // The signed difference keeps its low bits when cast. Int32 2 - 5 = -3 is
                    // pushed as UInt32 4294967293, Int16 2 - 5 as UInt16 65533, SByte 2 - 5 as
                    // Byte 253, and Int64 2 - 5 as UInt64 18446744073709551613. Positive
                    // differences keep their value. Double, Single and Decimal results are
                    // unaffected by this flag, and a Decimal overflow still throws
                    // OverflowException even without bit 8.
                    if (a.IsInt16())
                        vmContext.EvalStack.Push(((ushort)(((short)a.GetValue()) - (Convert.ToInt16(b.GetValue())))));
                    else if (a.IsInt32())
                        vmContext.EvalStack.Push(((uint)((int)a.GetValue() - Convert.ToInt32(b.GetValue()))));
                    else if (a.IsInt64())
                        vmContext.EvalStack.Push(((ulong)((long)a.GetValue() - Convert.ToInt64(b.GetValue()))));
                    else if (a.IsUInt16())
                        vmContext.EvalStack.Push(((ushort)(((ushort)a.GetValue()) - (Convert.ToUInt16(b.GetValue())))));
                    else if (a.IsUInt32())
                        vmContext.EvalStack.Push(((uint)a.GetValue() - Convert.ToUInt32(b.GetValue())));
                    else if (a.IsUInt64())
                        vmContext.EvalStack.Push(((ulong)a.GetValue() - Convert.ToUInt64(b.GetValue())));
                    else if (a.IsDouble())
                        vmContext.EvalStack.Push((double)a.GetValue() - Convert.ToDouble(b.GetValue()));
                    else if (a.IsByte())
                        vmContext.EvalStack.Push(((byte)(((byte)a.GetValue()) - (Convert.ToByte(b.GetValue())))));
                    else if (a.IsDecimal())
                        vmContext.EvalStack.Push((((decimal)a.GetValue()) - (Convert.ToDecimal(b.GetValue()))));
                    else if (a.IsSByte())
                        vmContext.EvalStack.Push(((byte)(((sbyte)a.GetValue()) - (Convert.ToSByte(b.GetValue())))));
                    else if (a.IsSingle())
                        vmContext.EvalStack.Push((float)a.GetValue() - Convert.ToSingle(b.GetValue()));
                    else if (a.IsChar())
                        vmContext.EvalStack.Push(((char)(((char)a.GetValue()) - (Convert.ToChar(b.GetValue())))));
                    else
                        throw new InvalidOperationException("unsupport operation!");
                }
                else
                {
                    // An Int32 int.MinValue - 1 wraps to int.MaxValue here, and double and float
                    // never throw: their results may be Infinity or NaN.
                    if (a.IsInt16())
                        vmContext.EvalStack.Push(((short)(((short)a.GetValue()) - (Convert.ToInt16(b.GetValue())))));
                    else if (a.IsInt32())
                        vmContext.EvalStack.Push(((int)a.GetValue() - Convert.ToInt32(b.GetValue())));
                    else if (a.IsInt64())
                        vmContext.EvalStack.Push(((long)a.GetValue() - Convert.ToInt64(b.GetValue())));
                    else if (a.IsUInt16())
                        vmContext.EvalStack.Push(((ushort)(((ushort)a.GetValue()) - (Convert.ToUInt16(b.GetValue())))));
                    else if (a.IsUInt32())
                        vmContext.EvalStack.Push(((uint)a.GetValue() - Convert.ToUInt32(b.GetValue())));
                    else if (a.IsUInt64())
                        vmContext.EvalStack.Push(((ulong)a.GetValue() - Convert.ToUInt64(b.GetValue())));
                    else if (a.IsDouble())
                        vmContext.EvalStack.Push((double)a.GetValue() - Convert.ToDouble(b.GetValue()));
                    else if (a.IsByte())
                        vmContext.EvalStack.Push(((byte)(((byte)a.GetValue()) - (Convert.ToByte(b.GetValue())))));
                    else if (a.IsDecimal())
                        vmContext.EvalStack.Push((((decimal)a.GetValue()) - (Convert.ToDecimal(b.GetValue()))));
                    else if (a.IsSByte())
                        vmContext.EvalStack.Push(((sbyte)(((sbyte)a.GetValue()) - (Convert.ToSByte(b.GetValue())))));
                    else if (a.IsSingle())
                        vmContext.EvalStack.Push((float)a.GetValue() - Convert.ToSingle(b.GetValue()));
                    else if (a.IsChar())
                        vmContext.EvalStack.Push(((char)(((char)a.GetValue()) - (Convert.ToChar(b.GetValue())))));
                    else
                        throw new InvalidOperationException("unsupport operation!");
                }
            }

            // Char subtraction is computed as int and pushed back as a char, not a number. 'b' -
            // 'a' gives the char with code 1, while 'a' - 'b' throws under bit 8 and becomes the
            // char with code 65535 without it. As in the other two handlers, a completed
            // subtraction leaves one value in place of its two operands, and the types pushed
            // under bit 4 follow the same pattern as for multiply and remainder.
            state = ExecutionState.Continue;  // 指定虚拟机，现在开始执行下一条指令了。
            // This line is reached only when no exception was thrown, so a checked overflow leaves
            // InstructionPointer on this instruction.
            vmContext.InstructionPointer++;
        }
    }
}
