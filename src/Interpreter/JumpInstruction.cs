/*
 * Pops a value and branches on it. A non-null value falls through to the next instruction, while
 * null sends the instruction pointer to the operand's label through ResolveLabel.
 */
namespace Interpreter
{
    public class JumpInstruction : VmOpcodeHandler
    {

        public override string GetOpName()
        {
            return this.GetType().Name;
        }

        public override void Execute(VirtualMachine vmContext, Instruction instruction, out ExecutionState state)
        {
            object value = vmContext.EvalStack.Pop().GetValue();
            if (value != null)
            {
                vmContext.InstructionPointer++;
            }
            else
            {
                // The operand is an int label number.
                int label = (int)instruction.Value.GetValue();
                vmContext.InstructionPointer = vmContext.ResolveLabel(label);
            }
            state = ExecutionState.Continue;
        }
    }
}
