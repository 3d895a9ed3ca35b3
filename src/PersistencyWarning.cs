/*
 * Pairs a warning text with the Element it concerns. Equality and hashing use only the text, so
 * two warnings with the same text but different elements count as duplicates, for example in a
 * hash set.
 */
namespace ProgramRelayFBD
{
    internal sealed class PersistencyWarning
    {
        private readonly string warning;
        private readonly Element element;

        public Element Element => this.element;
        
        public string Warning => this.warning;

        internal PersistencyWarning(string warning, Element element)
        {
            this.warning = warning;
            this.element = element;
        }

        public override int GetHashCode()
        {
            return this.warning.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as PersistencyWarning;
            if (other == null)
            {
                return false;
            }
            // string.Equals on two strings compares ordinally and is case-sensitive.
            return string.Equals(other.warning, this.warning);
        }

        public override string ToString()
        {
            return this.warning;
        }

    }
}
