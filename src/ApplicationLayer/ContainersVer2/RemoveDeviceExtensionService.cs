using Nevron.Dom;
using Nevron.Diagram;
using Nevron.Diagram.Batches;
using Nevron.GraphicsCore;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.General;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2
{
	/// <summary>
	/// Предоставляет услуги, связанные с удалением модулей ведомых устройств.
	/// </summary>
	/// <seealso cref="IRemoveDeviceExtensionService" />
	public sealed class RemoveDeviceExtensionService : IRemoveDeviceExtensionService
	{
		/// <summary>
		/// Выполняет удаление нетипового контейнера из списка устройств.
		/// </summary>
		/// <param name="node">Узел в древовидном списке, соответствующий нетиповому контейнеру.</param>
		/// <param name="deviceExtensionsModelsDictionary">Словарь, отображающий контейнер параметров в его модель</param>
		/// <exception cref="InvalidOperationException">node.</exception>
		public void RemoveFromTree(NTreeNode node, IDictionary<INodeContainer, IDeviceModuleModelInfo> deviceExtensionsModelsDictionary)
		{
			if (!(node is TreeNodeEx treeNodeEx))
			{
				throw new InvalidOperationException("node");
			}

			// A root node has no parent collection to be removed from, so it is refused.
			var parentNode = (NTreeNode) node.Parent ?? throw new InvalidOperationException();

			var container = treeNodeEx.ParamsContainer;

			DomainEvents.Raise(new DeviceExtensionModelRemovingEvent((DeviceExtensionModel)deviceExtensionsModelsDictionary[container]));
			deviceExtensionsModelsDictionary.Remove(container);

			parentNode.Nodes.Remove(node);
			node.Dispose();
		}

		/// <summary>
		/// Удаляет из проекта графическую часть модуля ведомого устройства.
		/// </summary>
		/// <param name="moduleInfo">Информация о графической части модуля ведомого устройства.</param>
		/// <param name="projectDocument">Графический документ с проектом FBD.</param>
		/// <returns><see langword="true"/>, если графическая часть модуля ведомого устройства может быть удалена из проекта; иначе — <see langword="false" />.</returns>
		public bool RemoveFromProject(IDeviceModuleModelInfo moduleInfo, DrawingDocument projectDocument)
		{
			var containerElementsIds = moduleInfo.InputIdentificators.Concat(moduleInfo.OutputIdentificators).ToList();

			var nodesToDelete = new NNodeList();
			var wholeAllowedToDelete = true;

			// Identifiers with no element in the active layer are skipped.
			foreach (var el in containerElementsIds.Select(id => projectDocument.ActiveLayer.GetChildFromUniqueId(id)).OfType<Element>())
			{
				// проверяем связанность порта элемента
				if (el.IsPortConnectedAtLeastOne())
				{
					el.Select(true);
					wholeAllowedToDelete = false;
				}
				nodesToDelete.Add(el);
			}

			if (!wholeAllowedToDelete)
			{
				return false;
			}

			// History is paused so the protection change and the deletion are not recorded as undo
			// steps.
			var historyManager = projectDocument.GetServiceOfType(typeof(HistoryManager));
			historyManager.Pause();

			// Removes protection first, because protected elements would otherwise block the batch
			// delete.
			new NBatchAction(projectDocument, nodesToDelete)
				.ChangeProtection(new NAbilities(default(AbilitiesMask)), false);
				
			var deleteBatch = new NBatchDelete(projectDocument, new NNodeList(nodesToDelete));

			if (deleteBatch.CanDelete(false))
			{
				var deleteBatchResult = deleteBatch.Delete(false);
				if (deleteBatchResult.Succeeded)
					projectDocument.SizeToContent(new NSizeF(20f, 100f), new NMargins(0f));
			}

			historyManager.Resume();

			// True only means the module was allowed to be removed; it does not report whether the
			// delete itself succeeded.
			return true;
		}
	}
}
