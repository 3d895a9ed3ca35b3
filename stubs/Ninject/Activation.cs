// Stand-in for the dependency injection kernel's requests and contexts (Ninject.Activation).
using System.Reflection;

namespace Ninject.Activation
{
    /// <summary>
    /// The place a requested value goes to: a constructor parameter.
    /// </summary>
    public interface ITarget
    {
        /// <summary>
        /// The constructor that takes the value.
        /// </summary>
        MemberInfo Member { get; }

        Type Type { get; }
    }

    /// <summary>
    /// A request for a service; <see cref="Target"/> is null for a request made straight to the kernel.
    /// </summary>
    public interface IRequest
    {
        Type Service { get; }

        ITarget Target { get; }
    }

    /// <summary>
    /// What a binding's method is called with.
    /// </summary>
    public interface IContext
    {
        IKernel Kernel { get; }

        IRequest Request { get; }
    }

    internal sealed class ParameterTarget : ITarget
    {
        private readonly ParameterInfo _parameter;

        public ParameterTarget(ParameterInfo parameter)
        {
            _parameter = parameter;
        }

        public MemberInfo Member => _parameter.Member;

        public Type Type => _parameter.ParameterType;
    }

    internal sealed class Request : IRequest
    {
        public Request(Type service, ITarget target)
        {
            Service = service;
            Target = target;
        }

        public Type Service { get; }

        public ITarget Target { get; }
    }

    internal sealed class Context : IContext
    {
        public Context(IKernel kernel, IRequest request)
        {
            Kernel = kernel;
            Request = request;
        }

        public IKernel Kernel { get; }

        public IRequest Request { get; }
    }
}
