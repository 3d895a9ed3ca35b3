/*
 * Singleton specification that accepts a type only when it is exactly DrawingDocument; derived
 * types do not match, because the comparison uses ==.
 */
using Owen.General;
using System;

namespace ProgramRelayFBD.DomainLayer.Project;

public sealed class ProjectDocumentTypeSpecification : ISpecification<Type>
{
    public static ProjectDocumentTypeSpecification Instance { get; } = new ProjectDocumentTypeSpecification();

    private ProjectDocumentTypeSpecification()
    {
    }

    public bool IsSatisfied(Type documentType)
    {
        return documentType == typeof(DrawingDocument);
    }
}
