// Stand-in for the dependency injection kernel (Ninject): resolves services from the modules' bindings by constructor injection.
using System.Reflection;
using Ninject.Activation;
using Ninject.Modules;
using Binding = Ninject.Planning.Bindings.Binding;

namespace Ninject
{
    /// <summary>
    /// Hands out the values of services.
    /// </summary>
    public interface IKernel
    {
        T Get<T>();

        /// <summary>
        /// Resolves the service for the request; with <paramref name="selfOnly"/> the bindings are skipped and the type itself is built.
        /// </summary>
        object Get(Type service, IRequest request, bool selfOnly);
    }

    /// <summary>
    /// The service or the constructor to build it could not be found.
    /// </summary>
    public class ActivationException : Exception
    {
        public ActivationException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// A kernel loaded from modules: a bound service comes from its one matching binding, a sequence of services from all of them,
    /// and an unbound concrete class is built through its longest constructor whose parameters can all be resolved.
    /// </summary>
    public class StandardKernel : IKernel, IDisposable
    {
        private readonly List<Binding> _bindings = new List<Binding>();

        public StandardKernel(params NinjectModule[] modules)
        {
            foreach (var module in modules)
            {
                module.Load();
                _bindings.AddRange(module.Bindings);
            }
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T), new Request(typeof(T), null), false);
        }

        public object Get(Type service, IRequest request, bool selfOnly)
        {
            if (!selfOnly)
            {
                var matching = Matching(service, request);
                if (matching.Count > 1)
                    throw new ActivationException($"More than one binding of {service} applies.");
                if (matching.Count == 1)
                    return matching[0].Resolve(new Context(this, request));

                var element = ElementType(service);
                if (element != null)
                    return ResolveAll(element, request);
            }

            if (!IsSelfBindable(service))
                throw new ActivationException($"No binding of {service} applies.");
            return Build(service);
        }

        public void Dispose()
        {
        }

        private List<Binding> Matching(Type service, IRequest request)
        {
            return _bindings.Where(b => b.Service == service && b.Matches(request)).ToList();
        }

        private Array ResolveAll(Type element, IRequest request)
        {
            var values = Matching(element, request).Select(b => b.Resolve(new Context(this, request))).ToList();
            var array = Array.CreateInstance(element, values.Count);
            for (var i = 0; i < values.Count; i++)
                array.SetValue(values[i], i);
            return array;
        }

        /// <summary>
        /// The element type of an array, IEnumerable&lt;T&gt;, ICollection&lt;T&gt;, IList&lt;T&gt; or their read-only forms; else null.
        /// </summary>
        private static Type ElementType(Type service)
        {
            if (service.IsArray)
                return service.GetElementType();
            if (!service.IsGenericType)
                return null;
            var definition = service.GetGenericTypeDefinition();
            return definition == typeof(IEnumerable<>) || definition == typeof(ICollection<>) || definition == typeof(IList<>) ||
                   definition == typeof(IReadOnlyCollection<>) || definition == typeof(IReadOnlyList<>)
                ? service.GetGenericArguments()[0]
                : null;
        }

        private static bool IsSelfBindable(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type != typeof(string);
        }

        /// <summary>
        /// Whether the service has one matching binding, is a sequence, or is an unbound concrete class.
        /// </summary>
        private bool IsResolvable(Type service, IRequest request)
        {
            var count = Matching(service, request).Count;
            return count == 1 || ElementType(service) != null || (count == 0 && IsSelfBindable(service));
        }

        private static IRequest RequestFor(ParameterInfo parameter)
        {
            return new Request(parameter.ParameterType, new ParameterTarget(parameter));
        }

        private object Build(Type type)
        {
            var constructor = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(c => !c.IsPrivate)
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => p.HasDefaultValue || IsResolvable(p.ParameterType, RequestFor(p))))
                ?? throw new ActivationException($"No constructor of {type} can be satisfied.");

            var arguments = constructor.GetParameters()
                .Select(p => IsResolvable(p.ParameterType, RequestFor(p)) || !p.HasDefaultValue
                    ? Get(p.ParameterType, RequestFor(p), false)
                    : p.DefaultValue)
                .ToArray();
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException exception) when (exception.InnerException != null)
            {
                throw exception.InnerException;
            }
        }
    }
}
