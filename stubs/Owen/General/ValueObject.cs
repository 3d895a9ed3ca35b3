// Stand-in for the maker's domain kernel (Owen.General): value objects and entities.
namespace Owen.General
{
    /// <summary>A value compared by the attributes that <see cref="GetEqualityAttributes"/> lists, in order.</summary>
    [Serializable]
    public abstract class ValueObject<T> : IEquatable<T> where T : ValueObject<T>
    {
        protected abstract IEnumerable<object?> GetEqualityAttributes();

        public bool Equals(T? other)
        {
            return other is not null && GetType() == other.GetType()
                && GetEqualityAttributes().SequenceEqual(other.GetEqualityAttributes());
        }

        public override bool Equals(object? obj)
        {
            return Equals(obj as T);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return GetEqualityAttributes().Aggregate(17, (hash, item) => hash * 31 + (item?.GetHashCode() ?? 0));
            }
        }

        public static bool operator ==(ValueObject<T>? left, ValueObject<T>? right)
        {
            return left is null ? right is null : left.Equals(right as T);
        }

        public static bool operator !=(ValueObject<T>? left, ValueObject<T>? right)
        {
            return !(left == right);
        }
    }

    /// <summary>An object with identity: two entities of one type are equal when their unique attributes are.</summary>
    [Serializable]
    public abstract class Entity<TKey>
    {
        /// <summary>The version of the entity's state, set by the repository that hands it out.</summary>
        public uint Version { get; set; }

        protected abstract TKey GetUniqueAttribute();

        public override bool Equals(object? obj)
        {
            return obj is Entity<TKey> other && GetType() == other.GetType()
                && EqualityComparer<TKey>.Default.Equals(GetUniqueAttribute(), other.GetUniqueAttribute());
        }

        public override int GetHashCode()
        {
            var key = GetUniqueAttribute();
            return key == null ? 0 : key.GetHashCode();
        }

        public static bool operator ==(Entity<TKey>? left, Entity<TKey>? right)
        {
            return left is null ? right is null : left.Equals(right);
        }

        public static bool operator !=(Entity<TKey>? left, Entity<TKey>? right)
        {
            return !(left == right);
        }
    }
}
