// Stand-in for the StateMachine asset's StateMachine: the named parameters a unit's AI reads.
using System.Collections.Generic;

namespace StateMachine
{
    public class StateMachine
    {
        readonly Dictionary<string, ObjectParameter> parameters = new Dictionary<string, ObjectParameter>();

        public readonly StateMachineBehaviour behaviour;

        internal StateMachine(StateMachineBehaviour behaviour) { this.behaviour = behaviour; }

        public void SetParameter(string name, object value)
        {
            ObjectParameter p;
            if (!parameters.TryGetValue(name, out p)) parameters[name] = p = new ObjectParameter();
            p.Value = value;
        }

        public ObjectParameter GetPrameter(string name)
        {
            ObjectParameter p;
            return parameters.TryGetValue(name, out p) ? p : null;
        }
    }
}
