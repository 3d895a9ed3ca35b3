/*
 * Builds a tree from usage paths, merging shared prefixes. Each prefix joined with "/" keys
 * exactly one node, so usages A/B/C and A/B/D share nodes A and B and add C and D under B. Only
 * first-level nodes are returned, and children are reached through Nodes.
 */
using System.Collections.Generic;
using Nevron.UI.WinForm.Controls;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.UsagesPanel
{
	/// <summary> Фабрика по созданию элементов <see cref="NTreeNode" />. </summary>
	public sealed class UsagesPanelTreeNodesFactory
	{
		/// <summary> Создать из обобщенного представления <see cref="UsageData" />. </summary>
		/// <param name="functionUsages">Обобщенное представление <see cref="UsageData" />.</param>
		/// <returns> Элементы <see cref="NTreeNode" />. </returns>
		public static ICollection<NTreeNode> FromUsages(IEnumerable<UsageData> functionUsages)
		{
			var dictionaryByDevNames = new Dictionary<string, NTreeNode>();
			var treeNodes = new List<NTreeNode>();

			foreach (var usage in functionUsages)
			{
				NTreeNode lastParent = null;
				// index runs from 1 to the path length, so an empty Path creates no nodes, and the
				// node for each prefix becomes the parent of the next one.
				for (var index = 1; index <= usage.Path.Length; index++)
				{
					var currentDevNames = string.Join("/", usage.Path.Take(index));
					if (!dictionaryByDevNames.TryGetValue(currentDevNames, out var node))
					{
						node = new NTreeNode
						{
							Text = usage.Path[index - 1],
						};
						dictionaryByDevNames.Add(currentDevNames, node);

						lastParent?.Nodes.Add(node);
						if (index == 1)
							treeNodes.Add(node);
					}

					lastParent = node;
				}

				// The command is attached to the node at the full path. A later usage with the
				// same path replaces it, and a usage ending at an intermediate node tags that
				// node.
				if (usage.ShowUsageCommand != null)
					dictionaryByDevNames[string.Join("/", usage.Path)].Tag = usage.ShowUsageCommand;
			}

			return treeNodes;
		}
	}
}
