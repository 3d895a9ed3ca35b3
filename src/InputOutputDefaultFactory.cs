/*
 * Builds the fixed input and output pins of a device diagram. The device description supplies
 * discrete and analog counts plus optional per-index descriptions, and the two static helpers fill
 * each missing index with a default title. AddInputsOutputsToDocument then lays out inputs in a
 * left column and outputs in a right column, all with one shared font size, and inserts them in a
 * single batch. Discrete pins take indices 0 to discreteCount-1 and analog pins follow from
 * discreteCount, so both dictionaries are read by that combined index.
 */
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ProgramRelayFBD.DomainLayer.Factories;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD
{
    internal sealed class InputOutputDefaultFactory : InputOutputBaseDeviceFactory
    {
        public InputOutputDefaultFactory(DeviceDescription description) : base(description)
        {
        }

        /// <summary>
        /// Возвращает <see cref="Dictionary{TKey,TValue}"/> с описанием входных переменных
        /// </summary>
        /// <param name="description">Описание устройства</param>       
        /// <returns></returns>
        private static Dictionary<int, InOutDescription> GetInputDescriptionDictionary(DeviceDescription description)
        {
            // ToDictionary throws if two descriptions share a VariableIndex; descriptions supplied
            // by the device keep their own titles and pin types, and only gaps get defaults.
            Dictionary<int, InOutDescription> inputDescriptions = description.InputDescriptions.ToDictionary(item => item.VariableIndex);
            var discreteCount = description.GetDiscreteInputCount();
            var analogCount = description.GetAnalogInputCount();

            for (int i = 0; i < discreteCount; i++)
            {
                if (!inputDescriptions.ContainsKey(i))
                    inputDescriptions[i] = new InOutDescription { Title = "I" + (i + 1) };
            }

            // Analog slots continue after the discrete ones and their titles keep the combined
            // numbering: with 4 discrete and 2 analog inputs the defaults are I1 to I4, then AI5
            // and AI6, each with a Float pin.
            for (int i = discreteCount; i < analogCount + discreteCount; i++)
            {
                if (!inputDescriptions.ContainsKey(i))
                    inputDescriptions[i] = new InOutDescription { Title = "AI" + (i + 1), PinType = VariableType.Float };
            }

            return inputDescriptions;
        }

        /// <summary>
        /// Возвращает <see cref="Dictionary{TKey,TValue}"/> с описанием выходных переменных
        /// </summary>
        /// <param name="description">Описание устройства для которого создается генератор</param>          
        /// <returns></returns>
        private static Dictionary<int, InOutDescription> GetOutputDescriptionDictionary(DeviceDescription description)
        {
            Dictionary<int, InOutDescription> outputDescriptions = description.OutputDescriptions.ToDictionary(item => item.VariableIndex);
            var discreteCount = description.GetDiscreteOutputCount();
            var analogCount = description.GetAnalogOutputCount();

            for (int i = 0; i < discreteCount; i++)
            {
                if (!outputDescriptions.ContainsKey(i))
                    outputDescriptions[i] = new InOutDescription { Title = string.Format("Q{0}", i + 1) };
            }

            // Same numbering for outputs: with 2 discrete and 1 analog output the missing entries
            // become Q1, Q2 and AO3.
            for (int i = discreteCount; i < analogCount + discreteCount; i++)
            {
                if (!outputDescriptions.ContainsKey(i))
                    outputDescriptions[i] = new InOutDescription { Title = string.Format("AO{0}", i + 1) };
            }

            return outputDescriptions;
        }

        protected override void AddInputsOutputsToDocument(NDrawingDocument document)
        {
            // Layout depends on the first view, so a document without views is rejected before
            // anything is built.
            if (document.Views.Length < 1) throw new InvalidOperationException(Resources.String674);

            DrawingView docView = (DrawingView)document.Views[0];

            FitDocumentBoundsToView(document, docView);

            // Количество дискретных входов/выходов
            int discreteInputCount = _description.GetDiscreteInputCount();
            int analogInputCount = _description.GetAnalogInputCount();
            int discreteOutputCount = _description.GetDiscreteOutputCount();
            int analogOutputCount = _description.GetAnalogOutputCount();

            // Списки с описанием входных и выходных переменных
            Dictionary<int, InOutDescription> inputDescriptions = GetInputDescriptionDictionary(_description);
            // Keyed by variable index below; missing discrete and analog entries get default
            // titles.
            Dictionary<int, InOutDescription> outputDescriptions = GetOutputDescriptionDictionary(_description);

            // Список всех имен переменных для вычисления единого размера шрифта переменных
            List<string> totalPortNames = new List<string>(inputDescriptions.Values.Select(item => item.Title));
            // Titles from both sides go into one list so CalculateCommonFontSize returns a single
            // size for every label, measured against the 10 by 10 box.
            totalPortNames.AddRange(outputDescriptions.Values.Select(item => item.Title));

            // Вычисление единого для всех элементов размера шрифта
            var fontSize = ExtensionNevronMethods.CalculateCommonFontSize(totalPortNames, ElementBlock.FontName, new SizeF(10f, 10f));

            NNodeList elements = new NNodeList();

            ElementBuilder builder = ElementBuilder.Instance;

            // Добавление входов
            float yCoord = 0;
            // Discrete inputs share one director; each analog input below gets its own, because
            // the director carries that pin's type.
            var director = new InputOutputDirector(builder, ElementBlock.FontName, fontSize, null, default(VariableType), 10f);
            // Добавление дискретных входов
            for (int i = 0; i < discreteInputCount; i++)
            {
                // This lookup cannot miss, because the helper filled every index below the
                // discrete count.
                ElementInput elInput = ElementInput.Create(inputDescriptions[i], i, new NPointF(0, yCoord), director);

                elements.Add(elInput);

                // Pins are spaced 20 units apart, and analog inputs continue the same column under
                // the discrete ones.
                yCoord += 20f;
            }

            // Добавление аналоговых входов           
            for (int i = 0; i < analogInputCount; i++)
            {
                int index = discreteInputCount + i;
                // The first index argument is the combined variable index, the second is the
                // position among the analog inputs.
                ElementInputAnalogue analogInput = ElementInputAnalogue.Create(inputDescriptions[index], i + discreteInputCount, i, new NPointF(0, yCoord),
                    new InputOutputDirector(builder, ElementBlock.FontName, fontSize, null, inputDescriptions[index].PinType, 10f));
                elements.Add(analogInput);
                yCoord += 20f;
            }

            // Outputs restart at the top, in a column 10 units left of the document's right edge.
            yCoord = 0;
            float xCoord = document.Width - 10f;
            director = new InputOutputDirector(builder, ElementBlock.FontName, fontSize, default(VariableType), null, 10f);
            // Добавление дискретных выходов
            for (int i = 0; i < discreteOutputCount; i++)
            {
                NPointF location = new NPointF(xCoord, yCoord);
                ElementOutput elDiscreteOutput = ElementOutput.Create(outputDescriptions[i],
                    i, location, director);

                elements.Add(elDiscreteOutput);

                yCoord += 20f;
            }

            //Добавление аналоговых выходов           
            for (int i = 0; i < analogOutputCount; i++)
            {
                int index = discreteOutputCount + i;

                NPointF location = new NPointF(xCoord, yCoord);
                // As with analog inputs, index is the combined variable index and i the position
                // among analog outputs.
                ElementOutputAnalogue analogOutput = ElementOutputAnalogue.Create(outputDescriptions[index], index,
                    i, location,
                    new InputOutputDirector(builder, ElementBlock.FontName, fontSize, outputDescriptions[index].PinType, null, 10f));
                elements.Add(analogOutput);
                yCoord += 20f;
            }

            // Добавление входов/выходов в документ
            NBatchInsert batchInsert = new NBatchInsert(document, elements);
            // All pins are inserted as one batch at position 0 of the active layer; if CanInsert
            // refuses, no pin is added and no error is raised.
            if (batchInsert.CanInsert(document.ActiveLayer, 0, false))
                batchInsert.Insert(document.ActiveLayer, 0, false);
        }
    }
}
