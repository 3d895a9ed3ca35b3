using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    /// <summary>
    /// Модель хранения для ST функции
    /// </summary>
    public class StFunctionElementStoreModel : BaseElementStoreModel
    {
        /// <summary>
        /// Данные об элементе, определяющем ST функции
        /// </summary>
        public ElementBlockStoreModel ElementBlockStoreModel { get;init; }
        /// <summary>
        /// Ид функции
        /// </summary>
        public Guid FunctionUId { get;init; }
        /// <summary>
        /// Ид текущих изменений в функции
        /// </summary>
        public Guid LastModificationId { get;init; }
        /// <summary>
        /// Функциональные блоки, определенные в ST функции
        /// </summary>
        public FunctionalBlocksDirectorStoreModel FunctionalBlocksDirectorStoreModel { get;init; }
        /// <summary>
        /// Название функции
        /// </summary>
        public string Name { get;init; }
        /// <summary>
        /// дискриминатор типа
        /// </summary>
        public override int Discriminator => 40;

        /// <summary>
        /// Создание модели хранения из снимка
        /// </summary>   
        internal static StFunctionElementStoreModel From(StFunctionElementSnapshot snapshot) => new()
        {
            ElementBlockStoreModel = ElementBlockStoreModel.From(snapshot.ElementBlockSnapshot),
            FunctionUId = snapshot.FunctionUId,
            LastModificationId = snapshot.LastModificationId,
            FunctionalBlocksDirectorStoreModel = FunctionalBlocksDirectorStoreModel.From(snapshot.FunctionalBlocksDirectorSnapshot),
            Name = snapshot.Name
        };
        /// <summary>
        /// Создание снимка
        /// </summary>       
        public StFunctionElementSnapshot CreateStFunctionElementSnapshot() => new(
            ElementBlockStoreModel.CreateElementSnapshot(),
            FunctionUId,
            LastModificationId,
            FunctionalBlocksDirectorStoreModel.CreateFunctionalBlocksDirectorSnapshot(),
            Name);
    }
}
