/*
 * Lays out macro blocks using the shared functional-block drawing, differing only in a double
 * vertical separator line. It also turns parallel lists of names and types, as held in a snapshot,
 * into the input descriptions and output titles the director is built from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using ProgramRelayFBD.DomainLayer.ElementBuilders;
using ProgramRelayFBD.Factories.ElementBuilders;
using Owen.ProgrammableRelay;


namespace ProgramRelayFBD.Factories
{

    [Serializable]
    internal sealed class MacroBlocksDirector : FunctionalBlocksBaseDirector
    {

        public MacroBlocksDirector(ElementBuilder elementBuilder, IEnumerable<InputDescription> titleInputs, IEnumerable<Tuple<string, VariableType>> titleOutputs)
            : base(elementBuilder, titleInputs, titleOutputs)
        {
        }

        /// <summary>
        /// Rebuilds a director from a snapshot using the shared ElementBuilder instance; mismatched
        /// name and type counts throw once those sequences are enumerated.
        /// </summary>
        internal static MacroBlocksDirector FromSnapshot(FunctionalBlocksDirectorSnapshot snapshot)
        {
            return new MacroBlocksDirector(ElementBuilder.Instance, CreateInputDescriptions(snapshot.InputNames, snapshot.InputDataTypes), CreateOutputTitles(snapshot.OutputNames, snapshot.OutputDataTypes));
        }

        protected override IEnumerable<NPrimitiveModel> BuildVerticalSeparator(float startX, float startY, float endX, float endY)
        {
            float xLine = startX - 0.4f;
            yield return _elementBuilder.BuildLinePrimitive(xLine, startY, xLine, endY);
            xLine = startX + 0.4f;
            yield return _elementBuilder.BuildLinePrimitive(xLine, startY, xLine, endY);
        }

        internal static IEnumerable<InputDescription> CreateInputDescriptions(
            IEnumerable<string> names, IEnumerable<VariableType> dataTypes)
        {
            // As an iterator, this copies the lists and checks the counts only when the result is
            // first enumerated, not when the method is called; names A and B with a single type
            // throw at that point.
            var namesList = names.ToList();
            var dataTypesList = dataTypes.ToList();
            if (namesList.Count != dataTypesList.Count)
            {
                throw new InvalidOperationException();
            }

            for (var index = 0; index < namesList.Count; index++)
            {
                yield return new InputDescription(namesList[index], dataTypesList[index], true);
            }
        }
        internal static IEnumerable<Tuple<string, VariableType>> CreateOutputTitles(IEnumerable<string> names, IEnumerable<VariableType> dataTypes)
        {
            // Same lazy count check as for inputs; each output title pairs the name and type at
            // the same index.
            var namesList = names.ToList();
            var dataTypesList = dataTypes.ToList();
            if (namesList.Count != dataTypesList.Count)
            {
                throw new InvalidOperationException();
            }

            for (var index = 0; index < namesList.Count; index++)
            {
                yield return new Tuple<string, VariableType>(namesList[index], dataTypesList[index]);
            }
        }

    }
}
