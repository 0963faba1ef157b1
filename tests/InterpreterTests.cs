/*
 * Checks single opcode handlers of the Interpreter stack machine. Each helper builds a
 * VirtualMachine whose jump table maps 7 to 42, pushes values with the last one on top, runs one
 * handler, and reads back either the value that handler pushed or the new instruction pointer.
 */
using System;
using System.Collections.Generic;
using Interpreter;
using Xunit;

public class InterpreterTests
{
    private static object Run(VmOpcodeHandler handler, Instruction instruction, params object[] pushed)
    {
        var vm = new VirtualMachine(new Dictionary<int, int> { { 7, 42 } });
        foreach (var value in pushed) vm.EvalStack.Push(value);
        handler.Execute(vm, instruction, out ExecutionState state);
        Assert.Equal(ExecutionState.Continue, state);
        return vm.EvalStack.Pop().GetValue();
    }

    /// <summary>
    /// Starts at pointer 3, so 4 below means the handler fell through to the next instruction and
    /// 42 means it jumped through table entry 7.
    /// </summary>
    private static int Branch(VmOpcodeHandler handler, object operand, object popped)
    {
        var vm = new VirtualMachine(new Dictionary<int, int> { { 7, 42 } }) { InstructionPointer = 3 };
        vm.EvalStack.Push(popped);
        handler.Execute(vm, new Instruction(operand), out _);
        return vm.InstructionPointer;
    }

    [Fact]
    public void ArithmeticPopsRightFirstAndHonoursFlags()
    {
        // The right operand is on top and is popped first: 10, 3 gives 10 - 3 = 7 and 10 % 3 = 1.
        Assert.Equal(7, Run(new SubtractOperation(), new Instruction(), 10, 3));
        Assert.Equal(1, Run(new RemainderOperation(), new Instruction(), 10, 3));
        // int multiplication wraps: int.MaxValue * 2 is 2^32 - 2, which reads as -2.
        Assert.Equal(-2, Run(new MultiplyOperation(), new Instruction(), int.MaxValue, 2));
        // -3 * 2 = -6 comes back as 4294967290u, the same 32 bits read as unsigned (2^32 - 6).
        Assert.Equal(4294967290u, Run(new MultiplyOperation(), new Instruction(null, 4), -3, 2));
        // The result keeps the left operand's type: byte 200 * 2 = 400 wraps to 144 (400 - 256),
        // and 7 * 2.5 gives 14, not 17.5, because 2.5 becomes int 2 first.
        Assert.Equal((byte)144, Run(new MultiplyOperation(), new Instruction(), (byte)200, 2));
        Assert.Equal(14, Run(new MultiplyOperation(), new Instruction(), 7, 2.5));
        // short -3 * 2 = -6 comes back as ushort 65530 (65536 - 6), while 3 * 2 stays 6.
        Assert.Equal((ushort)65530, Run(new MultiplyOperation(), new Instruction(null, 4), (short)-3, 2));
        Assert.Equal((ushort)6, Run(new MultiplyOperation(), new Instruction(null, 12), (short)3, 2));
        Assert.Equal((ushort)1, Run(new RemainderOperation(), new Instruction(null, 4), (short)7, 3));
        Assert.Equal((ushort)1, Run(new RemainderOperation(), new Instruction(null, 12), (short)7, 3));
        // 1 - 2 = -1 becomes ushort 65535, and 5 - 2 stays 3.
        Assert.Equal((ushort)65535, Run(new SubtractOperation(), new Instruction(null, 4), (short)1, 2));
        Assert.Equal((ushort)3, Run(new SubtractOperation(), new Instruction(null, 12), (short)5, 2));
    }

    [Fact]
    public void CheckedArithmeticThrowsAndLeavesThePointer()
    {
        var vm = new VirtualMachine { InstructionPointer = 5 };
        vm.EvalStack.Push((byte)200);
        vm.EvalStack.Push(2);
        // byte 200 * 2 overflows under operand 8 and throws; the pointer is still 5, so a throwing
        // handler does not advance it.
        Assert.Throws<OverflowException>(() => new MultiplyOperation().Execute(vm, new Instruction(null, 8), out _));
        Assert.Equal(5, vm.InstructionPointer);
        // With operand 12, int 1 - 2 throws OverflowException; with operand 4, the same
        // subtraction wraps to uint.MaxValue.
        Assert.Throws<OverflowException>(() => Run(new SubtractOperation(), new Instruction(null, 12), 1, 2));
        Assert.Equal(uint.MaxValue, Run(new SubtractOperation(), new Instruction(null, 4), 1, 2));
        Assert.Throws<InvalidOperationException>(() => Run(new SubtractOperation(), new Instruction(), "a", 1));
    }

    [Fact]
    public void ComparesPushIntegersAndNaNNeverEquals()
    {
        // Comparisons push int 1 for true and 0 for false, and NaN is unequal even to itself.
        Assert.Equal(1, Run(new CompareEqualInstruction(), new Instruction(), 4, 4));
        Assert.Equal(0, Run(new CompareEqualInstruction(), new Instruction(), double.NaN, double.NaN));
        Assert.Equal(1, Run(new CompareEqualInstruction(), new Instruction(), true, 1));
        Assert.Equal(1, Run(new CompareEqualInstruction(), new Instruction(), 'a', (int)'a'));
        Assert.Equal(1, Run(new CompareEqualInstruction(), new Instruction(), null, null));
        Assert.Equal(1, Run(new CompareGreaterInstruction(), new Instruction(), 5, 3));
        // int and long compare by value in either order, and a string is greater than null.
        Assert.Equal(1, Run(new CompareGreaterInstruction(), new Instruction(), 5, 3L));
        Assert.Equal(1, Run(new CompareEqualInstruction(), new Instruction(), 5L, 5));
        Assert.Equal(1, Run(new CompareGreaterInstruction(), new Instruction(), "x", null));
        Assert.Equal(1, Run(new CompareLessInstruction(), new Instruction(), 3, 5));
        Assert.Equal(1, Run(new CompareLessInstruction(), new Instruction(), 3, 5L));
        Assert.Equal(1, Run(new CompareLessInstruction(), new Instruction(), 3L, 5));
        // NaN < 1.0 gives 1 with operand 4 and 0 without it.
        Assert.Equal(1, Run(new CompareLessInstruction(), new Instruction(null, 4), double.NaN, 1.0));
        Assert.Equal(0, Run(new CompareLessInstruction(), new Instruction(), double.NaN, 1.0));
    }

    [Fact]
    public void BranchJumpAndSwitchFollowTheirRules()
    {
        Assert.Equal(42, Branch(new BranchIfTrueInstruction(), 7, true));
        // 0.4 counts as false although it is non-zero, while an arbitrary object counts as true
        // and null as false.
        Assert.Equal(4, Branch(new BranchIfTrueInstruction(), 7, 0.4));
        Assert.Equal(42, Branch(new BranchIfTrueInstruction(), 7, new object()));
        Assert.Equal(4, Branch(new BranchIfTrueInstruction(), 7, null));
        Assert.Equal(42, Branch(new JumpInstruction(), 7, null));
        Assert.Equal(4, Branch(new JumpInstruction(), 7, 0));
        var table = new Dictionary<int, StackValue> { { 0, new StackValue(9) }, { 1, new StackValue(7) } };
        Assert.Equal(42, Branch(new SwitchInstruction(), table, 1));
        // Values with no case, such as 2 or -1, fall through to 4.
        Assert.Equal(4, Branch(new SwitchInstruction(), table, 2));
        Assert.Equal(4, Branch(new SwitchInstruction(), table, -1));
    }

    [Fact]
    public void TypeCheckActsAsAnAsCast()
    {
        var handler = new TypeCheckInstruction { Module = typeof(string).Module };
        var token = new Instruction(typeof(IComparable).MetadataToken);
        Assert.Equal("s", Run(handler, token, "s"));
        Assert.Null(Run(handler, token, new object()));
        // new object[] { null } binds as the params array itself, so a single null is pushed; as
        // with an as cast, null stays null, and an object that is not IComparable gives null.
        Assert.Null(Run(handler, token, new object[] { null }));
    }
}
