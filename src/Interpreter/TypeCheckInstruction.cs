/*
 * Performs an as-style type test: it pops a value and resolves the instruction's type token. If
 * the value's runtime type is assignable to that type, the value is pushed back; otherwise a null
 * value is pushed.
 */
namespace Interpreter
{
    using System;


    public class TypeCheckInstruction : VmOpcodeHandler
    {

        public override string GetOpName()
        {
            return this.GetType().Name;
        }

        public override void Execute(VirtualMachine vmContext, Instruction instruction, out ExecutionState state)
        {
            int typeToken = (int)instruction.Value.GetValue();
            object value = vmContext.EvalStack.Pop().GetValue();
            // Null never passes the test and gives the same null result as a failed check.
            if (value != null)
            {
                Type valueType = value.GetType();
                Type targetType = ResolveType(typeToken);
                if (targetType.IsAssignableFrom(valueType))
                {
                    // The raw object is pushed, not the popped StackValue.
                    vmContext.EvalStack.Push(value);
                }
                else
                {
                    vmContext.EvalStack.Push(new StackValue(null));
                }
            }
            else
            {
                vmContext.EvalStack.Push(new StackValue(null));
            }

            state = ExecutionState.Continue;
            vmContext.InstructionPointer++;
        }
    }
}
