/*
 * A single shared director whose build step produces no primitives, reachable only through
 * Instance because the constructor is private.
 */
using Nevron.Diagram;
using ProgramRelayFBD.Factories;

namespace ProgramRelayFBD.DomainLayer.ElementBuilders;

public sealed class EmptyElementDirector : ElementBaseDirector
{
    public static ElementBaseDirector Instance { get; } = new EmptyElementDirector();

    private EmptyElementDirector()
    { }

    protected override IEnumerable<NPrimitiveModel> ConcreteBuild(Element element)
    {
        yield break;
    }
}
