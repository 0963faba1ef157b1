/*
 * Jumps through a table held in the instruction operand, indexed by a value popped from the
 * evaluation stack. An index outside the table falls through to the next instruction.
 */
namespace Interpreter
{
    using System;
    using System.Collections.Generic;

    public class SwitchInstruction : VmOpcodeHandler
    {

        public override string GetOpName()
        {
            return this.GetType().Name;
        }

        public override void Execute(VirtualMachine vmContext, Instruction instruction, out ExecutionState state)
        {
            StackValue operand = instruction.Value;
            Dictionary<int, StackValue> table = (Dictionary<int, StackValue>)operand.GetValue();
            int index = System.Convert.ToInt32(vmContext.EvalStack.Pop().GetValue());
            // The range test uses Count and then reads table[index], so keys must run from 0 to
            // Count-1. With 3 entries, index 3 or -1 falls through.
            if (index >= 0 && index < table.Count)
            {
                int label = (int)table[index].GetValue();
                vmContext.InstructionPointer = vmContext.ResolveLabel(label);
                state = ExecutionState.Continue;
                return;
            }

            state = ExecutionState.Continue;
            vmContext.InstructionPointer++;
        }
    }
}
