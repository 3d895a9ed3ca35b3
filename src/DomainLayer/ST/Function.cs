/*
 * Models a user function with typed inputs, one output, a name and source code, and converts to
 * and from a serializable FunctionSnapshot. TakeChangesFrom copies over whatever differs in
 * another function, records which parts changed in a bit mask and raises domain events from that
 * mask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces.DomainEvents;
using Owen.General;
using ProgramRelayFBD.DomainLayer.ST.Events;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class Function : Entity<Guid>
    {
        public Guid Id { get; }
        public FunctionOutput Output { get; private set; }
        public string Name { get; private set; }
        public string SourceCode { get; private set; }
        public Guid LastModificationId { get; private set; }

        private List<FunctionInput> _inputs;

        internal Function(Guid id, IEnumerable<FunctionInput> inputs, FunctionOutput output, string name, string sourceCode)
        {
            // Guid default is Guid.Empty, which is rejected with ArgumentNullException like a
            // missing output; inputs is not checked here, and a null sequence fails inside ToList.
            if (id == default)
            {
                throw new ArgumentNullException(nameof(id));
            }
            if (output == null)
            {
                throw new ArgumentNullException(nameof(output));
            }
            _inputs = inputs.ToList();
            Id = id;
            Output = output;
            Name = name;
            SourceCode = sourceCode;
        }

        internal Function(FunctionSnapshot snapshot)
        {
            Id = snapshot.Id;
            // Pairs InputNames and InputDataTypes by position; an InputDataTypes array shorter
            // than InputNames throws while indexing, and extra data types are ignored.
            _inputs = Enumerable.Range(0, snapshot.InputNames.Length)
                .Select(item => (snapshot.InputNames[item], snapshot.InputDataTypes[item]))
                .Select(item => new FunctionInput(item.Item1, item.Item2))
                .ToList();
            Output = new FunctionOutput(snapshot.OutputDataType);
            Name = snapshot.Name;
            SourceCode = snapshot.SourceCode;
            LastModificationId = snapshot.LastModificationId;
        }

        internal FunctionSnapshot CreateSnapshot()
        {
            return new FunctionSnapshot(Id, _inputs.ToArray(), Output, Name, SourceCode, LastModificationId);
        }
        
        public IEnumerable<FunctionInput> GetInputs()
        {
            return _inputs;
        }

        protected override Guid GetUniqueAttribute()
        {
            return Id;
        }

        public void TakeChangesFrom(Function other)
        {
            // Bit flags: 1 name, 2 inputs, 4 output, 8 source code. Example: a rename plus a code
            // edit gives 1|8 = 9; 9 & 7 = 1, so a new LastModificationId and FunctionChangedEvent
            // follow, and 9 != 0 raises ProjectModifiedEvent. Source code alone (8) raises only
            // ProjectModifiedEvent.
            int changedState = 0;
            if (!string.Equals(Name, other.Name, StringComparison.InvariantCulture))
            {
                Name = other.Name;
                changedState |= 1;
            }
            if (!_inputs.SequenceEqual(other.GetInputs()))
            {
                // Takes the other function's list object itself, so both functions then share one
                // input list.
                _inputs = other._inputs;
                changedState |= 2;
            }
            if (!Equals(Output, other.Output))
            {
                Output = other.Output;
                changedState |= 4;
            }
            if (!string.Equals(SourceCode, other.SourceCode, StringComparison.Ordinal))
            {
                SourceCode = other.SourceCode;
                changedState |= 8;
            }
            if ((changedState & 7) != 0)
            {
                LastModificationId = Guid.NewGuid();
                // The event carries the new name only when bit 1 is set, and null otherwise.
                Owen.General.DomainEvents.RaiseWithDeferredCreation(() => new FunctionChangedEvent(Id, (changedState & 1) != 0 ? Name : null));
            }
            if (changedState != 0)
            {
                Owen.General.DomainEvents.Raise(new ProjectModifiedEvent());
            }
        }
    }
}
