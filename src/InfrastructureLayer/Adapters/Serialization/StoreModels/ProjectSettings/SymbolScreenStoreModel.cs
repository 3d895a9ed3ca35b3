/*
 * Saves symbol screen settings as back light mode, brightness and contrast, and rebuilds the
 * snapshot from those values.
 */
using System;
using AQteck.SymbolScreen.Models;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

public class SymbolScreenStoreModel : BaseProjectSettingStoreModel
{
   /// <summary>
   /// The back light enum stored as its int value.
   /// </summary>
   public int BackLight { get; init; }

   public int Brightness { get; init; }

   public int Contrast { get; init; }

   public override int Discriminator => 6;

   internal static SymbolScreenStoreModel From(SymbolScreenSnapshot snapshot) => new()
   {
      BackLight = (int) snapshot.BackLight,
      Brightness = snapshot.Brightness,
      Contrast = snapshot.Contrast
   };

   /// <summary>
   /// The stored int is turned back into the BackLight enum without a range check. Brightness and
   /// contrast pass through unchanged.
   /// </summary>
   public SymbolScreenSnapshot CreateSymbolScreenSnapshot() => new((AQteck.SymbolScreen.Enums.BackLight)Enum.ToObject(typeof(AQteck.SymbolScreen.Enums.BackLight), BackLight),
      Brightness, Contrast);

}
