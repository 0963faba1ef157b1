/*
 * Pops the top evaluation-stack value and reduces it to a truth value. It then either jumps to the
 * instruction's label or steps to the next instruction, and always returns Continue.
 */
namespace Interpreter
{
    using System;


    public class BranchIfTrueInstruction : VmOpcodeHandler
    {

        public override string GetOpName()
        {
            return this.GetType().Name;
        }

        public override void Execute(VirtualMachine vmContext, Instruction instruction, out ExecutionState state)
        {
            StackValue operand = vmContext.EvalStack.Pop();
            object value = operand.GetValue();
            // Null stays false, and so does any numeric value that converts to 0; any other
            // non-null, non-numeric value counts as true.
            bool condition = false;
            if (operand.IsBoolean())
            {
                condition = System.Convert.ToBoolean(value);
            }
            else if (operand.IsNumeric())
            {
                condition = (System.Convert.ToInt32(value) != 0);
            }
            else if (value != null)
            {
                condition = true;
            }

            if (!condition)
            {
                vmContext.InstructionPointer++;
            }
            else
            {
                // The operand holds a label number, which ResolveLabel maps to an instruction
                // position.
                int label = (int)instruction.Value.GetValue();
                vmContext.InstructionPointer = vmContext.ResolveLabel(label);
            }
            state = ExecutionState.Continue;
        }
    }
}
