/*
 * Holds the project's ST functions in memory, keyed by Id, and converts them to and from indented
 * JSON through StFunctionStoreModel. Serialize turns each function's snapshot into a store model.
 * Deserialize rebuilds functions from the models' snapshots and replaces the whole dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using ProgramRelayFBD.DomainLayer.ST;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ST
{
	/// <summary>
	/// Репозиторий функций
	/// </summary>
	public sealed class FunctionRepository : IFunctionRepository
	{
		/// <summary>
		/// Параметры сериализации
		/// </summary>
		private readonly JsonSerializerOptions _jsonSerializerOptions = new JsonSerializerOptions
		{
			WriteIndented = true,
		};

		/// <summary>
		/// Функции, хранящиеся в репозитории
		/// </summary>
		private Dictionary<Guid, Function> _functions = new Dictionary<Guid, Function>();

		/// <inheritdoc cref="IFunctionRepository.Store" />
		public void Store(Function function)
		{
			// Overwrites any function already stored under the same Id instead of throwing.
			_functions[function.Id] = function;
		}

		/// <inheritdoc cref="IFunctionRepository.Contains" />
		public bool Contains(Guid id)
		{
			return _functions.ContainsKey(id);
		}

		/// <inheritdoc cref="IFunctionRepository.LoadAll" />
		public IEnumerable<Function> LoadAll()
		{
			// Returns the dictionary's live value collection, so it reflects later Store,
			// RemoveById and Clear calls, and it must not be enumerated while they run.
			return _functions.Values;
		}

		/// <inheritdoc cref="IFunctionRepository.LoadById" />
		public Function LoadById(Guid functionUId)
		{
			return _functions.TryGetValue(functionUId, out var function) ? function : null;
		}

		/// <inheritdoc cref="IFunctionRepository.Clear" />
		public void Clear()
		{
			_functions.Clear();
		}

		/// <inheritdoc cref="IFunctionRepository.RemoveById" />
		public void RemoveById(Guid id)
		{
			_functions.Remove(id);
		}

		/// <summary>
		/// Сериализация
		/// </summary>
		/// <returns>Сериализованные данные</returns>
		internal string Serialize()
		{
			// An empty repository serializes to null rather than to an empty JSON array;
			// Deserialize treats null or empty input as no data.
			return _functions.Count == 0
				? null
				: JsonSerializer.Serialize(_functions
					.Select(item => StFunctionStoreModel.From(item.Value.CreateSnapshot()))
					.ToArray(), _jsonSerializerOptions);
		}

		/// <summary>
		/// Десериализация
		/// </summary>
		/// <param name="data">Сериализованные данные</param>
		internal void Deserialize(string data)
		{
			if (string.IsNullOrEmpty(data))
				return;
			
			var functions = JsonSerializer.Deserialize<StFunctionStoreModel[]>(data, _jsonSerializerOptions);
			if (functions == null)
				return;

			// Replaces the dictionary, so functions stored before loading are dropped; duplicate
			// FunctionIds make ToDictionary throw and leave the old dictionary in place.
			_functions = functions.ToDictionary(item => item.FunctionId,
				item => new Function(item.CreateFunctionSnapshot()));
		}
	}
}
