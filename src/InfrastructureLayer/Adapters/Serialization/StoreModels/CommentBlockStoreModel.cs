/*
 * Converts a diagram comment text shape to a flat store model and back. From reads the shape's
 * PropertyCommentShape tag, text style, backplane colours, primitive bounds, z-order and world
 * transform. CreateTextShape rebuilds the style first, then the shape, restores its transform,
 * reports its z-order through a deferred domain event and attaches a fresh PropertyCommentShape
 * tag. Colours are held as ARGB integers and the alignment as the enum's integer value.
 */
using ProgramRelayFBD.DomainLayer.Events;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;
using System;
using System.Drawing;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.General;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;

public class CommentBlockStoreModel
{
  public Guid UniqueId { get; init; }

  public int TextAlign { get; init; }

  public int BorderColor { get; init; }

  public int BackgroundColor { get; init; }

  public TextPrimitiveStoreModel TextPrimitiveModel { get; init; } = null!;

  public TextStyleStoreModel TextStyleModel { get; init; } = null!;

  public bool IsBackplane { get; init; }

  public int ZOrder { get; init; }

  public MatrixStoreModel PrimitiveTransformMatrix { get; init; } = null!;

  internal static CommentBlockStoreModel From(NTextShape textShape)
  {
    // Only shapes tagged as comment shapes are accepted; any other tag, or none, throws
    // InvalidOperationException.
    if (textShape.Tag is not MyCreateTextTool.PropertyCommentShape propertyCommentShape)
      throw new InvalidOperationException();

    NTextStyle textStyle = textShape.Style?.TextStyle ??
      throw new InvalidOperationException();

    return new CommentBlockStoreModel
    {
      UniqueId = textShape.UniqueId,
      TextAlign = (int)propertyCommentShape.TextAlign,
      BackgroundColor = ((NColorFillStyle)textStyle.BackplaneStyle.FillStyle).Color.ToArgb(),
      BorderColor = textStyle.BackplaneStyle.StandardFrameStyle.InnerBorderColor.ToArgb(),
      TextPrimitiveModel = CreateTextPrimitiveStoreModel((NTextPrimitive) textShape.Primitive),
      TextStyleModel = TextStyleStoreModel.From(textStyle),
      IsBackplane = textStyle.BackplaneStyle.Visible,
      ZOrder = textShape.ZOrder,
      PrimitiveTransformMatrix = MatrixStoreModel.From(textShape.Primitive.WorldTransform)
    };
  }

  public NTextShape CreateTextShape()
  {
    NTextStyle textStyle = TextStyleModel.CreateTextStyle();

    textStyle.BackplaneStyle.FillStyle = new NColorFillStyle(Color.FromArgb(BackgroundColor));
    textStyle.BackplaneStyle.StandardFrameStyle.InnerBorderColor = Color.FromArgb(BorderColor);
    textStyle.BackplaneStyle.Visible = IsBackplane;

    NTextShape textShape = new(TextPrimitiveModel.CreatePrimitive());

    textShape.Style.TextStyle = textStyle;
    
    textShape.UniqueId = UniqueId;
    
    // A stored model without a matrix applies no extra transform to the new shape.
    if (PrimitiveTransformMatrix != null)
      textShape.FastTransform(PrimitiveTransformMatrix.CreateMatrix2Df());

    // A negative ZOrder raises no event, so the shape keeps whatever order the diagram gives it.
    if (ZOrder >= 0)
    {
      DomainEvents.RaiseWithDeferredCreation(() => 
        new NodeZOrderDiscoveredEvent(UniqueId, ZOrder));
    }

    // Enum.ToObject accepts any integer, so an unknown stored alignment passes through unchecked
    // as an undefined enum value.
    MyCreateTextTool.PropertyCommentShape propertyCommentShape = new (textShape)
    {
      TextAlign = (MyCreateTextTool.PropertyCommentShape.TextAlignment) Enum.ToObject(typeof(MyCreateTextTool.PropertyCommentShape.TextAlignment), TextAlign)
    };

    textShape.Tag = propertyCommentShape;

    return textShape;
  }

  /// <summary>
  /// Copies the text, the name and the model bounds. If the primitive has no text style, the style
  /// model is left null.
  /// </summary>
  private static TextPrimitiveStoreModel CreateTextPrimitiveStoreModel(NTextPrimitive textPrimitive)
  {
    NTextStyle? textStyle = textPrimitive.Style?.TextStyle;

    return new TextPrimitiveStoreModel
    {
      Text = textPrimitive.Text,
      Name = textPrimitive.Name,
      X = textPrimitive.ModelBounds.X,
      Y = textPrimitive.ModelBounds.Y,
      Width = textPrimitive.ModelBounds.Width,
      Height = textPrimitive.ModelBounds.Height,
      TextStyleModel = textStyle != null
        ? TextStyleStoreModel.From(textStyle)
        : null!
    };
  }
}
