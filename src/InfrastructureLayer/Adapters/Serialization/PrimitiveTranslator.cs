/*
 * Maps Nevron diagram primitives to their serializable store models and back, choosing the store
 * model class by the runtime type of the value. To builds a store model through each model's
 * static From, while From asks the store model to CreatePrimitive. A type absent from either
 * switch raises NotSupportedException.
 */
using System;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public sealed class PrimitiveTranslator
{
  internal static BasePrimitiveStoreModel To(NPrimitiveModel primitive)
  {
    // Arms are tried top to bottom, and a type pattern also matches subclasses, so a more derived
    // primitive must stay above any type it inherits from, or it would be stored under the base
    // model. A null primitive falls to the last arm, where ToString throws NullReferenceException.
    return primitive switch
    {
      AutoTextPrimitive autoTextPrimitive=>AutoTextPrimitiveStoreModel.From(autoTextPrimitive),
      EllipsisTextPrimitive ellipsisTextPrimitive=>EllipseTextPrimitiveStoreModel.From(ellipsisTextPrimitive),
      NTextPrimitive textPrimitive=>TextPrimitiveStoreModel.From(textPrimitive),
      NMyLinePath myLinePath=>PinLinePrimitiveStoreModel.From(myLinePath),
      NLinePath linePath=>LinePrimitiveStoreModel.From(linePath),
      NCustomPath customPath=>CustomPathPrimitiveStoreModel.From(customPath),
      NEllipsePath ellipsePath=>EllipsePathPrimitiveStoreModel.From(ellipsePath),
      NRectanglePath rectanglePath=>RectanglePathPrimitiveStoreModel.From(rectanglePath),
      NPolygonPath polygonPath=>PolygonPathStoreModel.From(polygonPath),
      _=>throw new NotSupportedException(primitive.ToString())
    };
  }

  internal static NPrimitiveModel From(BasePrimitiveStoreModel storeModel)
  {
    // A null store model also reaches the discard arm here and raises NotSupportedException.
    return storeModel switch
    {
      CustomPathPrimitiveStoreModel customPathPrimitiveStoreModel=>customPathPrimitiveStoreModel.CreatePrimitive(),
      TextPrimitiveStoreModel textPrimitiveStoreModel=>textPrimitiveStoreModel.CreatePrimitive(),
      PinLinePrimitiveStoreModel pinLinePrimitiveStoreModel=>pinLinePrimitiveStoreModel.CreatePrimitive(),
      LinePrimitiveStoreModel linePrimitiveStoreModel=>linePrimitiveStoreModel.CreatePrimitive(),
      AutoTextPrimitiveStoreModel autoTextPrimitiveStoreModel=>autoTextPrimitiveStoreModel.CreatePrimitive(),
      EllipsePathPrimitiveStoreModel ellipsePathPrimitiveStoreModel=>ellipsePathPrimitiveStoreModel.CreatePrimitive(),
      EllipseTextPrimitiveStoreModel ellipseTextPrimitiveStoreModel=>ellipseTextPrimitiveStoreModel.CreatePrimitive(),
      RectanglePathPrimitiveStoreModel rectanglePathPrimitiveStoreModel=>rectanglePathPrimitiveStoreModel.CreatePrimitive(),
      PolygonPathStoreModel polygonPathStoreModel=>polygonPathStoreModel.CreatePrimitive(),
      _=>throw new NotSupportedException()
    };
  }
}
