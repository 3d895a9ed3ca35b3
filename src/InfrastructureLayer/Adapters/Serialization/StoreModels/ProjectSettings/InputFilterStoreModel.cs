using ProgramRelayFBD.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings
{
    /// <summary>
    /// Stored input filter setting: the filter time in milliseconds, kept as text like the model.
    /// </summary>
    public class InputFilterStoreModel : BaseProjectSettingStoreModel
    {
        public string ValueTime { get; init; } = null!;

        public override int Discriminator => (int)ProjectSettingDiscriminator.InputFilter;

        internal static InputFilterStoreModel From(InputFilterModel model) => new()
        {
            ValueTime = model.ValueTime
        };
    }
}
