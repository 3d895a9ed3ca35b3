// Stand-in for the diagram library's node filters (Nevron.Filters).
namespace Nevron.Filters
{
    /// <summary>Accepts or refuses an object.</summary>
    public interface INFilter
    {
        bool Filter(object obj);
    }

    /// <summary>Base of the filters.</summary>
    [Serializable]
    public abstract class NFilter : INFilter
    {
        public abstract bool Filter(object obj);
    }

    /// <summary>Accepts instances of a type and of types derived from it.</summary>
    [Serializable]
    public class NInstanceOfTypeFilter : NFilter
    {
        public NInstanceOfTypeFilter(Type type)
        {
            Type = type;
        }

        public Type Type { get; set; }

        public override bool Filter(object obj) => obj != null && Type.IsInstanceOfType(obj);
    }

    /// <summary>Accepts instances of exactly one type.</summary>
    [Serializable]
    public class NExactTypeMatchFilter : NFilter
    {
        public NExactTypeMatchFilter(Type type)
        {
            Type = type;
        }

        public Type Type { get; set; }

        public override bool Filter(object obj) => obj != null && obj.GetType() == Type;
    }

    /// <summary>Accepts what any of its filters accepts.</summary>
    [Serializable]
    public class NOrFilter : NFilter
    {
        public NOrFilter(params INFilter[] filters)
        {
            Filters = new List<INFilter>(filters);
        }

        public List<INFilter> Filters { get; }

        public override bool Filter(object obj) => Filters.Any(f => f.Filter(obj));
    }

    /// <summary>Accepts what all of its filters accept.</summary>
    [Serializable]
    public class NAndFilter : NFilter
    {
        public NAndFilter(params INFilter[] filters)
        {
            Filters = new List<INFilter>(filters);
        }

        public List<INFilter> Filters { get; }

        public override bool Filter(object obj) => Filters.All(f => f.Filter(obj));
    }

    /// <summary>Accepts what its filter refuses.</summary>
    [Serializable]
    public class NNotFilter : NFilter
    {
        public NNotFilter(INFilter filter)
        {
            Inner = filter;
        }

        public INFilter Inner { get; set; }

        public override bool Filter(object obj) => !Inner.Filter(obj);
    }
}
