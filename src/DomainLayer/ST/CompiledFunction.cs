/*
 * Holds the compiled result of a function: identifier, byte code, program net index and stack
 * depth used. GetUniqueAttribute hands UniqueId to the Entity base as its key.
 */
using System;
using Owen.General;

namespace ProgramRelayFBD.DomainLayer.ST
{
    public sealed class CompiledFunction : Entity<Guid>
    {
        public Guid UniqueId { get; }
        public byte[] PCode { get; }
        public int ProgramNetIndex { get; }
        public int UsedStackDepth { get; }

        public CompiledFunction(Guid uniqueId, byte[] pCode, int programNetIndex, int usedStackDepth)
        {
            UniqueId = uniqueId;
            // The byte array is stored as passed, not copied.
            PCode = pCode;
            ProgramNetIndex = programNetIndex;
            UsedStackDepth = usedStackDepth;
        }

        protected override Guid GetUniqueAttribute()
        {
            return UniqueId;
        }
    }
}
