/*
 * Places input and output pin elements on an FBD drawing, either for a base device or for an
 * extension module in a slot. Each public method gets a module for each description through the
 * proxy and computes one font size shared by all titles. It builds the elements with lazy
 * iterators that stack them 20 units apart, with inputs at x = 0 and outputs near the right edge.
 * All elements go into the active layer as one batch at index 0. For extension modules, the start
 * height is taken from a free gap among the existing input and output elements, and the new
 * element ids are stored on the module info only if the insert ran.
 */
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Nevron.Filters;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.Services
{
	public class AddInputsOutputsToDocumentService
	{
		private readonly IDynamicInOutProxy			_dynamicInOutProxy;
		private readonly IDetermineInputOutputPinTypeService _determineInputOutputPinTypeService;
		private readonly IModuleHost					_moduleHost;

		public AddInputsOutputsToDocumentService(			
			IDynamicInOutProxy dynamicInOutProxy,
			IDetermineInputOutputPinTypeService determineInputOutputPinTypeService,
			IModuleHost moduleHost
		)
		{
			_dynamicInOutProxy = dynamicInOutProxy;
			// Of the three dependencies, only this one is checked for null.
			_determineInputOutputPinTypeService = determineInputOutputPinTypeService ?? throw new ArgumentNullException(nameof(determineInputOutputPinTypeService));
			_moduleHost = moduleHost;
		}

		public void AddByDeviceDescription(DeviceDescription deviceDescription, NDrawingDocument drawingDocument)
		{
			var inputInOutDescriptions = deviceDescription.InputDescriptions;
			var outputInOutDescriptions = deviceDescription.OutputDescriptions;

			// Module i is paired with description i; the Create* iterators depend on both lists
			// keeping the same order and length.
			var dynamicInputModules = new List<IInputOutputModule>(inputInOutDescriptions.Select(item => _dynamicInOutProxy.GetModule(item, _moduleHost)));
			var dynamicOutputModules = new List<IInputOutputModule>(outputInOutDescriptions.Select(item => _dynamicInOutProxy.GetModule(item, _moduleHost)));

			// Union drops duplicate titles, so a repeated title counts once when the size is found
			// that lets every title fit the 10 by 10 box.
			var commonFontSize = inputInOutDescriptions.Select(item => item.Title).Union(outputInOutDescriptions.Select((item) => item.Title))
				.CalculateCommonFontSize(ElementBlock.FontName, new SizeF(10, 10));

			var elements = new NNodeList();
			var builder = ElementBuilder.Instance;

			// ToArray runs the lazy iterator here, so every element is created and initialized
			// before the batch insert.
			elements.AddRange(CreateInputDynamicElements(dynamicInputModules, inputInOutDescriptions, builder, ElementBlock.FontName, commonFontSize).ToArray());

			// Outputs are aligned 10 units inside the document's right edge.
			float xCoordinate = drawingDocument.Width - 10;

			elements.AddRange(CreateOutputDynamicElements(dynamicOutputModules, outputInOutDescriptions, builder, ElementBlock.FontName, commonFontSize, xCoordinate).ToArray());

			var batchInsert = new NBatchInsert(drawingDocument, elements);
			// If the batch cannot be inserted, nothing is added and the method returns without an
			// error.
			if (batchInsert.CanInsert(drawingDocument.ActiveLayer, 0))
			{
				batchInsert.Insert(drawingDocument.ActiveLayer, 0);
			}
		}

		public void AddByExtensionModuleDescription(DeviceDescription description, NDrawingDocument drawingDocument, IDeviceModuleModelInfo deviceModuleInfo)
		{
			// At least one view is required; with none, the resource message is thrown before any
			// work is done.
			if (drawingDocument.Views.Length < 1)
				throw new InvalidOperationException(Resources.String674);

			var inputInOutDescription = description.InputDescriptions;
			var outputInOutDescription = description.OutputDescriptions;

			var inputModules = new List<IInputOutputModule>(
				inputInOutDescription.Select(item => _dynamicInOutProxy.GetModule(item, _moduleHost)));
			var outputModules = new List<IInputOutputModule>(
				outputInOutDescription.Select(item => _dynamicInOutProxy.GetModule(item, _moduleHost)));

			// The start height is computed from the elements already on the layer, before the new
			// ones are added.
			var yCoordinate = GetStartYCoordinate(drawingDocument, description.InputDescriptions.Count, description.OutputDescriptions.Count);

			var slotNumber = deviceModuleInfo.SlotNumber;

			// Each title gets the slot shown as 1-based, e.g. title "I1" in slot 0 becomes "I1", a
			// newline, then "(1)".
			var inputElementTitles = inputInOutDescription.Select(item => GetExtendedTitle(item.Title, slotNumber, Environment.NewLine)).ToList();
			var outputElementTitles = outputInOutDescription.Select(item => GetExtendedTitle(item.Title, slotNumber, Environment.NewLine)).ToList();

			var commonFontSize = inputElementTitles.Concat(outputElementTitles).CalculateCommonFontSize(ElementBlock.FontName, new SizeF(10, 10));

			var innerBuilder = ElementBuilder.Instance;
			var innerElements = new List<Element>();
			var outputElements = new List<Element>();

			innerElements.AddRange(CreateModuleElements(deviceModuleInfo, inputModules, inputInOutDescription, inputElementTitles, innerBuilder,
				ElementBlock.FontName, commonFontSize, yCoordinate));

			// Unlike the device path, the width comes from Bounds here.
			float xCoordinate = drawingDocument.Bounds.Width - 10;
			outputElements.AddRange(CreateModuleOutputElements(deviceModuleInfo, outputModules, outputInOutDescription, outputElementTitles, innerBuilder,
				ElementBlock.FontName, commonFontSize, xCoordinate, yCoordinate));

			// AddRange has already materialized both lists, so the same instances are inserted and
			// later read for their UniqueId.
			var batchInsert = new NBatchInsert(drawingDocument, new NNodeList(innerElements.Concat(outputElements).ToArray()));
			if (batchInsert.CanInsert(drawingDocument.ActiveLayer, 0))
			{
				batchInsert.Insert(drawingDocument.ActiveLayer, 0);

				// The document is resized to fit the new content, and the ids below are recorded
				// only when the insert happened.
				drawingDocument.SizeToContent(new NSizeF(20, 100), new NMargins(0));

				deviceModuleInfo.InputIdentificators.AddRange(innerElements.Select(item => item.UniqueId));
				deviceModuleInfo.OutputIdentificators.AddRange(outputElements.Select(item => item.UniqueId));
			}
		}

		/// <summary>
		/// Yields one output element per module at a fixed x, starting at yCoordinate and moving 20
		/// units down each step. The pin type goes into the director's first pin-type argument,
		/// while the input builders pass it as the second.
		/// </summary>
		private IEnumerable<ModuleOutputElement> CreateModuleOutputElements(IDeviceModuleModelInfo deviceModuleInfo,
			IList<IInputOutputModule> outputModules,
			IList<InOutDescription> outputDescriptions,
			IList<string> outputElementTitles,
			ElementBuilder builder,
			string fontName,
			float fontSize,
			float xCoordinate,
			float yCoordinate)
		{
			for (var i = 0; i < outputModules.Count; i++)
			{
				var pinType = _determineInputOutputPinTypeService.DetermineByExtensionModuleInOutDescription(outputDescriptions[i]);

				var element = new ModuleOutputElement(
					outputElementTitles[i],
					outputDescriptions[i],
					outputModules[i],
					new InputOutputDirector(builder, fontName, fontSize, pinType, null),
					new NPointF(xCoordinate, yCoordinate),
					deviceModuleInfo);

				// Each element is initialized before it is yielded, so callers receive
				// ready-to-insert elements.
				element.Initialize();
				yield return element;
				yCoordinate += 20;
			}

		}

		/// <summary>
		/// Same layout as the output builder, but the elements sit at x = 0.
		/// </summary>
		private IEnumerable<ModuleInputElement> CreateModuleElements(IDeviceModuleModelInfo deviceModuleInfo,
			IList<IInputOutputModule> inputModules,
			IList<InOutDescription> inputDescriptions,
			IList<string> inputElementTitles,
			ElementBuilder builder,
			string fontName,
			float fontSize,
			float yCoordinate)
		{
			for (var i = 0; i < inputModules.Count; i++)
			{
				var pinType = _determineInputOutputPinTypeService.DetermineByExtensionModuleInOutDescription(inputDescriptions[i]);

				var element = new ModuleInputElement(
							inputElementTitles[i],
							inputDescriptions[i],
							inputModules[i],
							new InputOutputDirector(builder, fontName, fontSize, null, pinType),
							new NPointF(0, yCoordinate),
							deviceModuleInfo);

				element.Initialize();
				yield return element;
				yCoordinate += 20;
			}
		}

		/// <summary>
		/// Starts at y = 0, so three inputs land at 0, 20 and 40.
		/// </summary>
		private IEnumerable<INNode> CreateInputDynamicElements(IList<IInputOutputModule> inputModules, IList<InOutDescription> inputDescriptions, ElementBuilder builder, string fontName, float fontSize)
		{
			var yCoordinate = 0f;
			for (var i = 0; i < inputModules.Count; i++)
			{
				var pinType = _determineInputOutputPinTypeService.DetermineByInOutDescription(inputDescriptions[i]);

				var element = new InputDynamicElement(
					inputDescriptions[i],
					inputModules[i],
					new InputOutputDirector(builder, fontName, fontSize, null, pinType),
					new NPointF(0, yCoordinate));

				element.Initialize();
				yield return element;

				yCoordinate += 20;
			}
		}

		/// <summary>
		/// Mirrors the input builder at the given x, starting at y = 0.
		/// </summary>
		private IEnumerable<INNode> CreateOutputDynamicElements(IList<IInputOutputModule> outputModules, IList<InOutDescription> outputDescriptions, ElementBuilder builder, string fontName, float fontSize, float xCoordinate)
		{
			var y = 0f;
			for (var i = 0; i < outputModules.Count; i++)
			{
				var pinType = _determineInputOutputPinTypeService.DetermineByInOutDescription(outputDescriptions[i]);

				var element = new OutputDynamicElement(
						outputDescriptions[i],
						outputModules[i],
						new InputOutputDirector(builder, fontName, fontSize, pinType, null),
						new NPointF(xCoordinate, y));

				element.Initialize();

				yield return element;

				y += 20;
			}
		}

		private static string GetExtendedTitle(string title, uint slotNumber, string separator)
		{
			// slotNumber is uint, so slot 0 is shown as (1).
			return $"{title}{separator}({slotNumber + 1})";
		}

		/// <summary>
		/// The height each side needs is 10 × (count + 2), e.g. 3 inputs need 50. The result is the
		/// input gap only when both sides find a gap, and the output gap value is not used.
		/// Otherwise the new elements go 20 units below the lowest existing Element. If the layer
		/// has no elements at all, Max on an empty sequence throws InvalidOperationException.
		/// </summary>
		private static float GetStartYCoordinate(NDrawingDocument document, int moduleInputsCount, int moduleOutputsCount)
		{
			var inputNodes = document.ActiveLayer.Children(new NInstanceOfTypeFilter(typeof(BaseElementInput)));
			var outputNodes = document.ActiveLayer.Children(new NInstanceOfTypeFilter(typeof(BaseElementOutput)));

			var moduleInputElementsHeight = 10 * (moduleInputsCount + 2);
			var moduleOutputElementsHeight = 10 * (moduleOutputsCount + 2);

			// Both lists are sorted with NodeCoordinatesComparer, so the pair scan below walks
			// neighbours in that comparer's order.
			inputNodes.Sort(NodeCoordinatesComparer.Instance);
			outputNodes.Sort(NodeCoordinatesComparer.Instance);

			// Copying to arrays lets the gap search index pairs and lets the fallback concatenate
			// both sides.
			var inputContainer = new INNode[inputNodes.Count];
			inputNodes.CopyTo(inputContainer, 0);
			var inputLocation = FindLocationForNewElementsBetweenCurrentOnes(inputContainer, moduleInputElementsHeight);
			var outputContainer = new INNode[outputNodes.Count];
			outputNodes.CopyTo(outputContainer, 0);
			var outputLocation = FindLocationForNewElementsBetweenCurrentOnes(outputContainer, moduleOutputElementsHeight);

			if (float.IsNaN(inputLocation) == false && float.IsNaN(outputLocation) == false)
				return inputLocation;

			return inputContainer.Concat(outputContainer).OfType<Element>().Select(e => e.Location.Y).Max() + 20;
		}

		/// <summary>
		/// Returns the Y 20 units below the first element that has enough free space after it, or
		/// NaN when there are fewer than two elements or no gap fits. Every node is cast to
		/// Element, so a node of any other type throws.
		/// </summary>
		private static float FindLocationForNewElementsBetweenCurrentOnes(INNode[] schemeElements, float moduleElementsLength)
		{
			for (var i = 0; i < schemeElements.Length - 1; ++i)
			{
				var current = (Element)schemeElements[i];
				var next = (Element)schemeElements[i + 1];

				// Example: current at 0, next at 60 and length 50; the difference of 60 ≥ 50
				// passes, and if no element lies between 10 and 50 the result is 20.
				if (next.Location.Y - current.Location.Y >= moduleElementsLength
						&& !schemeElements.Any(item => ((Element)item).Location.Y >= current.Location.Y + 10 && ((Element)item).Location.Y <= current.Location.Y + moduleElementsLength))
					return current.Location.Y + 20;
			}

			return float.NaN;
		}
	}
}
