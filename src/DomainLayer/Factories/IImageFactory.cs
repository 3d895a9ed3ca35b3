/*
 * Renders a bitmap at a given height and reports the original size.
 */
namespace ProgramRelayFBD.DomainLayer.Factories;

public interface IImageFactory
{
    Bitmap CreateImageByHeight(int height);
    SizeF GetOriginalSize();
}
