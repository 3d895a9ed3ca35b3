/*
 * Chains persistent section writers into a singly linked list: each node yields its own sections
 * through GetSections and then recurses into its successor, so calling SaveSections on the head
 * emits every section of the chain in link order.
 */
using System.Collections.Generic;
using Nevron.Diagram.Extensions;
using ProgramRelayFBD.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.PersistentSections
{
	public abstract class BaseSection
	{
		/// <summary> Следующая доп. секция. </summary>
		protected BaseSection _next;

		protected BaseSection(BaseSection next)
		{
			_next = next;
		}

		/// <summary> Сохраняемые данные. </summary>
		protected abstract IEnumerable<NPersistentSection> GetSections(SectionLoader loader);

		/// <summary> Сохранить дополнительные секции. </summary>
		/// <returns> Сохраняемые данные. </returns>
		internal IEnumerable<NPersistentSection> SaveSections(SectionLoader loader)
		{
			foreach (var section in GetSections(loader))
				yield return section;

			if (_next == null)
				yield break;

			foreach (var section in _next.SaveSections(loader))
				yield return section;
		}

		/// <summary>
		/// Walks from first to the node that has no successor; first must not be null.
		/// </summary>
		internal static BaseSection GetLast(BaseSection first)
		{
			var current = first;
			while (current._next != null)
				current = current._next;
			return current;
		}

		internal void AddSection(BaseSection section)
		{
			// Replaces any existing successor, so calling this on a node that is not the last one
			// drops the rest of the chain.
			_next = section;
		}
	}
}
