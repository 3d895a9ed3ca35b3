// Stand-in for the dependency injection kernel's fluent binding syntax (Ninject.Syntax).
using Ninject.Activation;

namespace Ninject.Syntax
{
    /// <summary>
    /// Says what a bound service resolves to.
    /// </summary>
    public interface IBindingToSyntax<T>
    {
        IBindingWhenInSyntax<T> To<TImplementation>() where TImplementation : T;

        IBindingWhenInSyntax<T> ToSelf();

        IBindingWhenInSyntax<T> ToConstant(T value);

        IBindingWhenInSyntax<T> ToMethod(Func<IContext, T> method);
    }

    /// <summary>
    /// Says when a binding applies and how long what it makes lives.
    /// </summary>
    public interface IBindingWhenInSyntax<T>
    {
        IBindingWhenInSyntax<T> When(Func<IRequest, bool> condition);

        IBindingWhenInSyntax<T> WhenInjectedInto<TParent>();

        IBindingWhenInSyntax<T> InSingletonScope();

        IBindingWhenInSyntax<T> InTransientScope();
    }
}
