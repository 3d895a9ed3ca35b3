// Stand-in for the dependency injection kernel's modules (Ninject.Modules).
using Ninject.Planning.Bindings;
using Binding = Ninject.Planning.Bindings.Binding;
using Ninject.Syntax;

namespace Ninject.Modules
{
    /// <summary>
    /// A set of bindings that <see cref="Load"/> declares.
    /// </summary>
    public abstract class NinjectModule
    {
        private readonly List<Binding> _bindings = new List<Binding>();

        /// <summary>
        /// The bindings that <see cref="Load"/> made.
        /// </summary>
        public IReadOnlyList<Binding> Bindings => _bindings;

        /// <summary>
        /// Declares the module's bindings through <see cref="Bind{T}"/>.
        /// </summary>
        public abstract void Load();

        protected IBindingToSyntax<T> Bind<T>()
        {
            var binding = new Binding(typeof(T));
            _bindings.Add(binding);
            return new BindingBuilder<T>(binding);
        }
    }
}
