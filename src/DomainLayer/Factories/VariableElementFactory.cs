/*
 * Creates diagram elements for variables. Network variables, local or remote, get net reading or
 * writing elements, every other variable gets a load or store element, and each new element is
 * initialized with a read-only control cursor. CreateVariableElement builds on this by attaching
 * the variable descriptor and placing the element.
 */
using Nevron.Diagram;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Helper;
using ProgramRelayFBD.Properties;
using FB = Owen.ProgrammableRelay.FB;

namespace ProgramRelayFBD.DomainLayer.Factories
{
    public class VariableElementFactory : IVariableElementFactory
    {
        /// <summary>
        /// One shared instance behind a private constructor.
        /// </summary>
        public static IVariableElementFactory Instance { get; } =
            new VariableElementFactory();

        private VariableElementFactory()
        { }

        public Element CreateElementByVariableInfo(BaseVariableInfo info,
                                                   bool asOutput)
        {
            // The shared EmptyVariableInfo instance is refused with an ArgumentException carrying
            // a resource message.
            if (info == EmptyVariableInfo.Instance)
            {
               throw new ArgumentException(Resources.CanNotCreateVariableElement);
            }

            switch (info)
            {
                // Remote and local network variables share one path, where asOutput chooses net
                // writing and otherwise net reading.
                case RemoteNetworkVariableInfo or NetworkVariableInfo when asOutput:
                    return CreateWritingNetworkElement(info.NameVariable);

                case RemoteNetworkVariableInfo or NetworkVariableInfo:
                    return CreateReadingNetworkElement(info.NameVariable);

                // { } matches any non-null info, so a non-network variable picks a writing or
                // reading element by asOutput.
                case { }:
                    return asOutput ? CreateWritingElement(info.NameVariable) :
                                      CreateReadingElement(info.NameVariable);

                default:
                    throw new ArgumentException(info.GetType().ToString());
            }
        }

        public Element CreateWritingNetworkElement(string variableName)
        {

            var result = ElementNetWriting.CreateNetWriting(
                variableName,
                new NetVariableStoreDirector(ElementBuilder.Instance));

            result.Initialize(RelatedObjectControlCursor.ReadOnly);

            return result;
        }

        public Element CreateReadingNetworkElement(string variableName)
        {
            var result = ElementNetReading.CreateNetReading(
                variableName,
                new NetVariableLoadDirector(ElementBuilder.Instance));

            result.Initialize(RelatedObjectControlCursor.ReadOnly);

            return result;
        }

        public Element CreateWritingElement(string variableName)
        {
            var result = new ElementVarSTORE(variableName,
                                             new VariableStoreDirector(ElementBuilder.Instance));
            result.Initialize(RelatedObjectControlCursor.ReadOnly);
            return result;
        }

        public Element CreateReadingElement(string variableName)
        {
            var result = new ElementVariable(variableName, FB.DD, new VariableLoadDirector(ElementBuilder.Instance));
            result.Initialize(RelatedObjectControlCursor.ReadOnly);
            return result;
        }

        public Element CreateVariableElement(BaseVariableInfo variable, 
                                             bool isIn, 
                                             Nevron.GraphicsCore.NPointF location)
        {

            // isIn is passed as asOutput, so isIn true yields a writing element (net writing for
            // network variables) and false yields a reading one.
            var result = CreateElementByVariableInfo(variable, isIn);
            
            // Only elements whose Property implements IElementVariableProperty receive the
            // descriptor; others are returned without it.
            if (result.Property is IElementVariableProperty elementProperty)
                elementProperty.VariableDescriptor = variable;

            result.Location = location;
            
            return result;
        }
    }
}
