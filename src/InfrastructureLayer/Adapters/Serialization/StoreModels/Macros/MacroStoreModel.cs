/*
 * Builds the stored form of a macro document. It combines the drawing document, the password, the
 * last update id and the macro metadata in one object whose discriminator is 2.
 */
using ProgramRelayFBD.DomainLayer.DrawingDocumentAggregate;
using ProgramRelayFBD.DomainLayer.Macroes;
using ProgramRelayFBD.DomainLayer.Entities;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Macros
{
    public class MacroStoreModel : BaseDocumentStoreModel
    {
        public DrawingDocumentStoreModel DocumentModel { get; init; }
        /// <summary>
        /// Holds the password as UTF-16 bytes passed through CryptoService.Encrypt, or null when
        /// the snapshot has no password.
        /// </summary>
        public byte[] Password { get; init; }

        public Guid LastUpdatingId { get; init; }
        public MacroMetaDataStoreModel MetaData { get; init; }
        public override int Discriminator => 2;

        /// <summary>
        /// The drawing document is built from the snapshot together with the separately supplied
        /// elements, connectors and comment shapes. The metadata comes from the given MacroMetaData
        /// object, not from the snapshot.
        /// </summary>
        internal static MacroStoreModel From(MacroDocumentSnapshot snapshot, IEnumerable<Element> elements, IEnumerable<Connector> connectors, IEnumerable<Nevron.Diagram.NTextShape> commentBlocks, MacroMetaData macroMetaData) => new()
        {
            DocumentModel = DrawingDocumentStoreModel.From(snapshot.DocumentSnapshot, elements, connectors, commentBlocks),
            Password = snapshot.Password != null ? CryptoService.Encrypt(System.Text.Encoding.Unicode.GetBytes(snapshot.Password)) : null,
            LastUpdatingId = snapshot.LastUpdatingId,
            MetaData = MacroMetaDataStoreModel.From(macroMetaData)
        };
    }
}
