/*
 * Keeps the in-project flag of library component metadata and of online catalog entries in step,
 * and marks online entries that are present in the library. ObserveStatus registers both kinds and
 * indexes them by unique id and then by modification id, so an entry is paired only with one that
 * matches on both ids. Registration subscribes to PropertyChanged, and a change to InProjectState
 * on either side is copied to its partner. Unsubscribe removes a library item and clears its
 * partner's in-library flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Owen.ExternalInterfaces;
using Owen.General;
using Owen.General.OnlineDescriptions;

namespace ProgramRelayFBD.DomainLayer.Helper;

public class ComponentManagerProjectStatusSynchronizer
{
	/// <summary>
	/// The outer key is the component's unique id and the inner key is its modification id, so one
	/// component can be tracked in several modifications.
	/// </summary>
	private readonly Dictionary<Guid, Dictionary<Guid, ComponentManagerOnlineEntity>> _onlineComponents;
	private readonly Dictionary<Guid, Dictionary<Guid, ComponentMetaDataBase>> _libraryComponents; 

	public ComponentManagerProjectStatusSynchronizer()
	{
        _onlineComponents = new Dictionary<Guid, Dictionary<Guid, ComponentManagerOnlineEntity>>();
        _libraryComponents = new Dictionary<Guid, Dictionary<Guid, ComponentMetaDataBase>>();
	}

	/// <summary>
	/// Dictionary.Add throws if an entity with the same unique id and modification id is already
	/// registered.
	/// </summary>
	public void ObserveStatus(ComponentManagerOnlineEntity entity)
	{
		if (_onlineComponents.ContainsKey(entity.UniqueId))
		{
			_onlineComponents[entity.UniqueId].Add(entity.ModificationId, entity);
		}
		else
		{
			var dict = new Dictionary<Guid, ComponentManagerOnlineEntity>
			{ 
				{ entity.ModificationId, entity}
			};
			_onlineComponents.Add(entity.UniqueId, dict);
		}

		// This handles the case where the matching library item was registered first.
		entity.InLibraryState = ExistInLibrary(entity);
		entity.PropertyChanged += OnlineStatusChanged;
    }

	public void ObserveStatus(ComponentMetaDataBase description)
	{
		if (_libraryComponents.ContainsKey(description.UniqueId))
		{
			_libraryComponents[description.UniqueId].Add(description.ModificationId, description);
		}
		else
		{
			var dict = new Dictionary<Guid, ComponentMetaDataBase>
			{ 
				{ description.ModificationId, description}
			};
			_libraryComponents.Add(description.UniqueId, dict);
		}

		// This handles the case where the matching online entry was registered first.
		var equalOnline = GetEqualOnlineComponent(description);
		if (equalOnline != null)
		{
			equalOnline.InLibraryState = true;
		}

		description.PropertyChanged += LibraryStatusChanged;
    }

	public void Unsubscribe(ComponentMetaDataBase component)
	{
		var equalOnline = GetEqualOnlineComponent(component);
		if(equalOnline != null)
		{
			equalOnline.InLibraryState = false;
		}

		if(_libraryComponents.ContainsKey(component.UniqueId))
		{
			_libraryComponents[component.UniqueId].Remove(component.ModificationId);
			// An empty inner dictionary is removed, so the outer key goes away with the last
			// modification.
			if (_libraryComponents[component.UniqueId].Count == 0)
			{
				_libraryComponents.Remove(component.UniqueId);
			}
		}
		component.PropertyChanged -= LibraryStatusChanged;
	}

	private void LibraryStatusChanged(object sender, PropertyChangedEventArgs e)
	{
		var metaData = (ComponentMetaDataBase)sender;
		// Only InProjectState is mirrored; every other property change is ignored.
		if (e.PropertyName != nameof(metaData.InProjectState))
		{
			return;
		}

        var online = GetEqualOnlineComponent(metaData);
		if (online != null)
		{
			online.InProjectState = metaData.InProjectState;
		}
	}

	private void OnlineStatusChanged(object sender, PropertyChangedEventArgs e)
	{
		var online = (ComponentManagerOnlineEntity)sender;
		if (e.PropertyName != nameof(online.InProjectState))
		{
			return;
		}

        var metaData = GetEqualLibraryComponent(online);
		if (metaData != null)
		{
			metaData.InProjectState = online.InProjectState;
		}
	}

	#region Private

	private bool ExistInOnlineBase(ComponentMetaDataBase metaData)
	{
		return _onlineComponents.ContainsKey(metaData.UniqueId) 
			&& _onlineComponents[metaData.UniqueId].ContainsKey(metaData.ModificationId);
	}

	private ComponentManagerOnlineEntity GetEqualOnlineComponent(ComponentMetaDataBase metaData)
	{
		if (ExistInOnlineBase(metaData))
		{
			return _onlineComponents[metaData.UniqueId][metaData.ModificationId];
		}
		else
		{
			return null;
		}
	}

    /// <summary>
    /// Both ids must match, so a library item with the same unique id but a different modification
    /// id does not count.
    /// </summary>
    private bool ExistInLibrary(ComponentManagerOnlineEntity entity)
    {
		return _libraryComponents.ContainsKey(entity.UniqueId) && _libraryComponents[entity.UniqueId].ContainsKey(entity.ModificationId);
    }

    private ComponentMetaDataBase GetEqualLibraryComponent(ComponentManagerOnlineEntity entity)
    {
        if (!ExistInLibrary(entity)) {
			return null;
		}

		return _libraryComponents[entity.UniqueId][entity.ModificationId];
    }

    #endregion
}
