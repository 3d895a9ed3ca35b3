// Stand-in for the dependency injection kernel's bindings (Ninject.Planning.Bindings).
using Ninject.Activation;
using Ninject.Syntax;

namespace Ninject.Planning.Bindings
{
    /// <summary>
    /// One service bound to what makes it, with its condition and scope.
    /// </summary>
    public sealed class Binding
    {
        private readonly object _singletonLock = new object();
        /// <summary>
        /// The made value lives in the binding itself and nothing here disposes it, unlike Ninject,
        /// which keeps a singleton in the kernel's cache and disposes an IDisposable one when the
        /// kernel is disposed.
        /// </summary>
        private object _singleton;
        private bool _hasSingleton;

        public Binding(Type service)
        {
            Service = service;
        }

        public Type Service { get; }

        /// <summary>
        /// Makes the value; set by the To... call.
        /// </summary>
        public Func<IContext, object> Provider { get; set; }

        /// <summary>
        /// When the binding applies; null: always.
        /// </summary>
        public Func<IRequest, bool> Condition { get; set; }

        public bool IsSingleton { get; set; }

        public bool Matches(IRequest request)
        {
            return Condition == null || Condition(request);
        }

        /// <summary>
        /// The value for the context: made once for a singleton, else made anew.
        /// </summary>
        public object Resolve(IContext context)
        {
            if (!IsSingleton)
                return Provider(context);
            lock (_singletonLock)
            {
                if (!_hasSingleton)
                {
                    _singleton = Provider(context);
                    _hasSingleton = true;
                }
                return _singleton;
            }
        }
    }

    internal sealed class BindingBuilder<T> : IBindingToSyntax<T>, IBindingWhenInSyntax<T>
    {
        private readonly Binding _binding;

        public BindingBuilder(Binding binding)
        {
            _binding = binding;
            ToSelf();
        }

        public IBindingWhenInSyntax<T> To<TImplementation>() where TImplementation : T
        {
            _binding.Provider = context => context.Kernel.Get(typeof(TImplementation), context.Request, selfOnly: true);
            return this;
        }

        public IBindingWhenInSyntax<T> ToSelf()
        {
            _binding.Provider = context => context.Kernel.Get(typeof(T), context.Request, selfOnly: true);
            return this;
        }

        public IBindingWhenInSyntax<T> ToConstant(T value)
        {
            _binding.Provider = _ => value;
            _binding.IsSingleton = true;
            return this;
        }

        public IBindingWhenInSyntax<T> ToMethod(Func<IContext, T> method)
        {
            _binding.Provider = context => method(context);
            return this;
        }

        public IBindingWhenInSyntax<T> When(Func<IRequest, bool> condition)
        {
            _binding.Condition = condition;
            return this;
        }

        public IBindingWhenInSyntax<T> WhenInjectedInto<TParent>()
        {
            return When(request => request.Target != null &&
                                   typeof(TParent).IsAssignableFrom(request.Target.Member.ReflectedType));
        }

        public IBindingWhenInSyntax<T> InSingletonScope()
        {
            _binding.IsSingleton = true;
            return this;
        }

        public IBindingWhenInSyntax<T> InTransientScope()
        {
            _binding.IsSingleton = false;
            return this;
        }
    }
}
