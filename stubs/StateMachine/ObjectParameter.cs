// Stand-in for the StateMachine asset's ObjectParameter: one parameter's value.
namespace StateMachine
{
    public class ObjectParameter
    {
        public object Value;
    }
}
