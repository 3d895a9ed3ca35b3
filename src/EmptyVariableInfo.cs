/*
 * A single shared placeholder stands for "no variable": its id is Guid.Empty, its name is empty,
 * its type is Empty, and it is virtual and never retained. Type and retain changes raise no event
 * or are ignored, link methods do nothing, and its reference list is always empty. Through
 * IObjectReference, deserialization returns the shared instance in place of the new copy, so
 * Equals checks against Instance keep working.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay.Events;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Variables;

namespace ProgramRelayFBD
{
    /// <summary>
    /// for internal use only
    /// </summary>
    [Serializable]
    internal sealed class EmptyVariableInfo : BaseVariableInfo, IObjectReference, IVariableStyleName
    {
        /// <summary>
        /// Created once at type initialization; every caller gets this instance.
        /// </summary>
        [NonSerialized]
        static readonly EmptyVariableInfo _empty = new EmptyVariableInfo();

        internal static EmptyVariableInfo Instance => _empty;

        public override bool IsRetain
        {
            get => false;
            set { }
        }
        public override bool IsVirtual => true;
        public override bool IsEmpty => true;

        // only singletone
        private EmptyVariableInfo() : base(Guid.Empty) { }

        protected override VariableType GetVariableType()
        {
            return VariableType.Empty;
        }
        protected override void SetVariableType(VariableType variableType) { }
        /// <summary>
        /// Returns the same instance, so cloning never makes a second empty variable.
        /// </summary>
        public override BaseVariableInfo CloneWithNewId()
        {
            return _empty;
        }

        /// <summary>
        /// Returning null makes the base TypeVariable setter skip raising the event.
        /// </summary>
        protected override VariableTypeChangedEvent CreateTypeChangedEvent(VariableType newValue)
        {
            return null;
        }

        /// <summary>
        /// Returning null makes the base NameVariable setter skip raising the event.
        /// </summary>
        protected override VariableNameChangedEvent CreateNameChangedEvent()
        {
            return null;
        }
        public override Owen.ProgrammableRelay.BaseVariable GetRealVariable(Owen.ProgrammableRelay.ProgramCode program)
        {
            return null;
        }
        public string GetVariableStyle()
        {
            return "WHITE";
        }
        public override string ToString()
        {
            return Owen.ExternalInterfaces.Properties.Resources.EmptyVariable;
        }
        /// <summary>
        /// Called after deserialization; the freshly built object is replaced by the shared
        /// instance.
        /// </summary>
        public object GetRealObject(System.Runtime.Serialization.StreamingContext context)
        {
            return _empty;
        }
        /// <summary>
        /// The base link methods already return early on IsEmpty; these overrides also ignore
        /// direct calls.
        /// </summary>
        public override void AddVariableReference(BaseReferenceToVariableDescriptor reference) { }
        public override void RemoveAllVariableReferences(object target) { }
        public override void RemoveVariableReference(BaseReferenceToVariableDescriptor reference) { }
        /// <summary>
        /// Zero tells callers that nothing was removed.
        /// </summary>
        public override int RemoveExternalReference(object target)
        {
            return 0;
        }
        /// <summary>
        /// With no references, CanChangeVariableType and CanSetRetain return true for any argument.
        /// </summary>
        public override IEnumerable<BaseReferenceToVariableDescriptor> GetReferences()
        {
            yield break;
        }
        protected override string GetNameVariable()
        {
            return string.Empty;
        }
    }
}
