/*
 * Builds dynamic input and output elements from descriptions and inserts them into a diagram
 * document as one batch. New inputs stack at x = 0 and new outputs near the document's right edge,
 * each column starting below the lowest existing element of its kind and stepping down 20 per
 * element. The add methods are virtual, so subclasses can change element types or placement.
 */
using System.Drawing;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.AntiCorruptionLayer;
using ProgramRelayFBD.Elements.DynamicElements;
using ProgramRelayFBD.Factories;
using ProgramRelayFBD.Factories.ElementBuilders;
using ProgramRelayFBD.Proxies;

namespace ProgramRelayFBD.DomainLayer.Factories;

public class ExtendedInputOutputDeviceFactory
{
	/// <summary>
	/// Device description handed to every module host created for the new inputs and outputs.
	/// </summary>
	private readonly DeviceDescription _description;

	public ExtendedInputOutputDeviceFactory(DeviceDescription description)
	{
		_description = description;
	}

	public void AddNewInputsOutputs(NDrawingDocument document, IEnumerable<InOutDescription> inputDescriptions, IEnumerable<InOutDescription> outputDescriptions)
	{
		List<InOutDescription> inputs = inputDescriptions.ToList();
		List<InOutDescription> outputs = outputDescriptions.ToList();
		NNodeList nodeList = new NNodeList();
		// One font size is computed from all titles together, so inputs and outputs share the same
		// text size.
		float fontSize = CalculateFontSize(inputs.Concat(outputs));
		// ToArray drains the lazy iterator here; until then no element is built and the view check
		// inside it does not run.
		nodeList.AddRange(AddInputs(document, inputs, ElementBlock.FontName, fontSize).ToArray());
		nodeList.AddRange(AddOutputs(document, outputs, ElementBlock.FontName, fontSize).ToArray());
		// Insertion happens once, after both lists are complete, so inputs and outputs enter the
		// layer in a single batch.
		InsertNodes(document, nodeList);
	}

	protected virtual IEnumerable<INNode> AddInputs(NDrawingDocument document, IEnumerable<InOutDescription> inputs, string fontName, float fontSize)
	{
		List<InOutDescription> inputDescriptions = inputs.ToList();
		// An empty list yields nothing before the view check, so a document without views is
		// accepted when there is nothing to add.
		if (!inputDescriptions.Any())
		{
			yield break;
		}
		if (document.Views.Length < 1)
		{
			throw new InvalidOperationException(Properties.Resources.String674);
		}
		InputOutputModuleHost host = new InputOutputModuleHost(_description);
		using DynamicInOutProxy dynamicInOutProxy = new DynamicInOutProxy();
		// Modules are resolved eagerly with ToList while the proxy is alive; the proxy is disposed
		// only when this iterator finishes or is disposed.
		List<IInputOutputModule> inputModules = inputDescriptions.Select((InOutDescription item) => dynamicInOutProxy.GetModule(item, host)).ToList();
		ElementBuilder builder = ProgramRelayFBD.Factories.ElementBuilder.Instance;
		// Example: existing inputs at Y 0 and 20 make the first new input start at 40; with no
		// inputs it starts at 0.
		float coordY = GetMaxYCoord(document.ActiveLayer.Nodes.OfType<BaseElementInput>());
		for (int i = 0; i < inputModules.Count; i++)
		{
			InputDynamicElement inputDynamicElement = new InputDynamicElement(inputDescriptions[i], inputModules[i], new InputOutputDirector(builder, fontName, fontSize, null, inputDescriptions[i].PinType, 10f), new NPointF(0f, coordY));
			inputDynamicElement.Initialize(null);
			yield return inputDynamicElement;
			coordY += 20f;
		}
	}

	protected virtual IEnumerable<INNode> AddOutputs(NDrawingDocument document, IEnumerable<InOutDescription> outputs, string fontName, float fontSize)
	{
		List<InOutDescription> outputDescriptions = outputs.ToList();
		if (!outputDescriptions.Any())
		{
			yield break;
		}
		if (document.Views.Length < 1)
		{
			throw new InvalidOperationException(Properties.Resources.String674);
		}
		InputOutputModuleHost host = new InputOutputModuleHost(_description);
		using DynamicInOutProxy dynamicInOutProxy = new DynamicInOutProxy();
		List<IInputOutputModule> outputModules = outputDescriptions.Select((InOutDescription item) => dynamicInOutProxy.GetModule(item, host)).ToList();
		ElementBuilder builder = ProgramRelayFBD.Factories.ElementBuilder.Instance;
		float coordY = GetMaxYCoord(document.ActiveLayer.Nodes.OfType<BaseElementOutput>());
		float outputX = document.Bounds.Width - 10f;
		for (int i = 0; i < outputModules.Count; i++)
		{
			OutputDynamicElement outputDynamicElement = new OutputDynamicElement(outputDescriptions[i], outputModules[i], new InputOutputDirector(builder, fontName, fontSize, outputDescriptions[i].PinType, null, 10f), new NPointF(outputX, coordY));
			outputDynamicElement.Initialize(null);
			yield return outputDynamicElement;
			coordY += 20f;
		}
	}

	/// <summary>
	/// Returns 20 past the largest Y among the elements, or 0 when there are none, giving the next
	/// free row.
	/// </summary>
	private static float GetMaxYCoord(IEnumerable<Element> documentEndings)
	{
		List<Element> list = documentEndings.ToList();
		if (!list.Any())
		{
			return 0f;
		}
		return list.Max((Element i) => i.Location.Y) + 20f;
	}

	private static float CalculateFontSize(IEnumerable<InOutDescription> inOutDescriptions)
	{
		return inOutDescriptions.Select((InOutDescription item) => item.Title).CalculateCommonFontSize(ElementBlock.FontName, new SizeF(10f, 10f));
	}

	private static void InsertNodes(NDrawingDocument document, NNodeList nodes)
	{
		NBatchInsert nBatchInsert = new NBatchInsert(document, nodes);
		if (nBatchInsert.CanInsert(document.ActiveLayer, 0, extendSelection: false))
		{
			nBatchInsert.Insert(document.ActiveLayer, 0, extendSelection: false);
		}
	}
}
