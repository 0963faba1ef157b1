/*
 * Core types of a small stack interpreter. A VirtualMachine holds an EvalStack, an instruction
 * pointer and a label table; each VmOpcodeHandler subclass executes one Instruction against it and
 * reports an ExecutionState. Values on the stack and in instructions are wrapped in StackValue,
 * whose IsX checks test the boxed runtime type. A handler needs Module set before it can resolve
 * type tokens.
 */
namespace Interpreter
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    /// <summary>
    /// 指令执行后虚拟机的状态。
    /// </summary>
    public enum ExecutionState
    {
        /// <summary>
        /// This is the only state defined, so every handler reports Continue.
        /// </summary>
        Continue
    }

    /// <summary>
    /// 指令处理器的基类。
    /// </summary>
    public abstract class VmOpcodeHandler
    {
        /// <summary>
        /// The module whose code is being run; its metadata tokens are resolved here.
        /// </summary>
        public Module Module { get; set; }

        public abstract string GetOpName();

        public abstract void Execute(VirtualMachine vmContext, Instruction instruction, out ExecutionState state);

        protected Type ResolveType(int typeToken)
        {
            // Throws if Module has not been set; token resolution is done by
            // System.Reflection.Module.ResolveType.
            return Module.ResolveType(typeToken);
        }
    }

    /// <summary>
    /// 一条指令：标志位与操作数。
    /// </summary>
    public class Instruction
    {
        public Instruction(object value = null, uint flags = 0)
        {
            // An existing StackValue is kept as it is rather than wrapped a second time; null
            // becomes a StackValue holding null.
            Value = value as StackValue ?? new StackValue(value);
            Flags = flags;
        }

        public uint Flags { get; }

        public StackValue Value { get; }
    }

    /// <summary>
    /// 虚拟机上下文：求值栈、指令指针和标签表（标签到指令序号）。
    /// </summary>
    public class VirtualMachine
    {
        private readonly IDictionary<int, int> labels;

        public VirtualMachine(IDictionary<int, int> labels = null)
        {
            // Without a table, every ResolveLabel call throws KeyNotFoundException.
            this.labels = labels ?? new Dictionary<int, int>();
        }

        public EvalStack EvalStack { get; } = new EvalStack();

        public int InstructionPointer { get; set; }

        public int ResolveLabel(int label)
        {
            // Maps a label id to an instruction index (for example, label 5 to index 12), which a
            // handler can assign to InstructionPointer.
            return labels[label];
        }
    }

    /// <summary>
    /// 求值栈。
    /// </summary>
    public class EvalStack
    {
        private readonly Stack<StackValue> items = new Stack<StackValue>();

        public void Push(object value)
        {
            // Follows the same wrapping rule as Instruction, so a StackValue is pushed as it is.
            items.Push(value as StackValue ?? new StackValue(value));
        }

        public StackValue Pop()
        {
            // Throws InvalidOperationException when the stack is empty.
            return items.Pop();
        }
    }

    /// <summary>
    /// 栈上的一个值；IsX 判断其运行时类型。
    /// </summary>
    public class StackValue
    {
        private readonly object value;

        public StackValue(object value)
        {
            this.value = value;
        }

        public object GetValue()
        {
            return value;
        }

        public bool IsBoolean() { return value is bool; }
        public bool IsInt16() { return value is short; }
        public bool IsInt32() { return value is int; }
        public bool IsInt64() { return value is long; }
        public bool IsUInt16() { return value is ushort; }
        public bool IsUInt32() { return value is uint; }
        public bool IsUInt64() { return value is ulong; }
        public bool IsDouble() { return value is double; }
        public bool IsSingle() { return value is float; }
        public bool IsDecimal() { return value is decimal; }
        public bool IsByte() { return value is byte; }
        public bool IsSByte() { return value is sbyte; }
        public bool IsChar() { return value is char; }

        public bool IsNumeric()
        {
            // Bool and non-primitive values count as not numeric, while a boxed char counts as
            // numeric.
            return IsInt16() || IsInt32() || IsInt64() || IsUInt16() || IsUInt32() || IsUInt64()
                || IsDouble() || IsSingle() || IsDecimal() || IsByte() || IsSByte() || IsChar();
        }
    }
}
