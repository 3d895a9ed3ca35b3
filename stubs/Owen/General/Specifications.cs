// Stand-in for the maker's specification pattern (Owen.General): the interface and its combinators.
namespace Owen.General
{
    /// <summary>A rule that a candidate satisfies or not.</summary>
    public interface ISpecification<in T>
    {
        bool IsSatisfied(T entity);
    }

    /// <summary>Satisfied when every one of its specifications is.</summary>
    public sealed class AndSpecification<T> : ISpecification<T>
    {
        private readonly ISpecification<T>[] _specifications;

        public AndSpecification(params ISpecification<T>[] specifications)
        {
            _specifications = specifications;
        }

        public bool IsSatisfied(T entity) => _specifications.All(item => item.IsSatisfied(entity));
    }

    /// <summary>Satisfied when any one of its specifications is.</summary>
    public sealed class OrSpecification<T> : ISpecification<T>
    {
        private readonly ISpecification<T>[] _specifications;

        public OrSpecification(params ISpecification<T>[] specifications)
        {
            _specifications = specifications;
        }

        public bool IsSatisfied(T entity) => _specifications.Any(item => item.IsSatisfied(entity));
    }

    /// <summary>Satisfied when its specification is not.</summary>
    public sealed class NotSpecification<T> : ISpecification<T>
    {
        private readonly ISpecification<T> _specification;

        public NotSpecification(ISpecification<T> specification)
        {
            _specification = specification;
        }

        public bool IsSatisfied(T entity) => !_specification.IsSatisfied(entity);
    }
}
