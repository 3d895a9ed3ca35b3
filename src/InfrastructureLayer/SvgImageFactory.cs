/*
 * Turns an SVG document into bitmaps of a requested height and reports the document's view-box
 * size. The document is parsed once from a byte array in FromResource, the only way to create the
 * factory, and is kept for all later renders.
 */
using System;
using System.Drawing;
using System.IO;
using Svg;
using ProgramRelayFBD.DomainLayer.Factories;

namespace ProgramRelayFBD.InfrastructureLayer
{
    /// <summary>
    /// Фабрика для создания растровых изображений из векторных.
    /// </summary>
    public sealed class SvgImageFactory : IImageFactory
    {
        private readonly SvgDocument _svgDocument;
        
        private SvgImageFactory(SvgDocument svgDocument)
        {
            _svgDocument = svgDocument;
        }

        /// <summary>
        /// Создает фабрику из ресурса.
        /// </summary>
        /// <param name="imageResource">Векторное изображение</param>
        /// <exception cref="ArgumentNullException"><paramref name="imageResource"/> null.</exception>
        public static SvgImageFactory FromResource(byte[] imageResource)
        {
            if (imageResource == null)
                throw new ArgumentNullException(nameof(imageResource));
            
            // The using block closes the memory stream after parsing; the factory holds only the
            // parsed document.
            using (var stream = new MemoryStream(imageResource))
            {
                var document = SvgDocument.Open<SvgDocument>(stream);

                return new SvgImageFactory(document);
            }
        }
        
        /// <inheritdoc />
        public Bitmap CreateImageByHeight(int height)
        {
            // Passing 0 as the width lets Draw derive the width from the height, keeping the
            // aspect ratio.
            return _svgDocument.Draw(0, height);
        }

        /// <inheritdoc />
        public SizeF GetOriginalSize()
        {
            // The original size is taken from the view box, not from the document's width and
            // height attributes.
            return new SizeF(_svgDocument.ViewBox.Width, _svgDocument.ViewBox.Height);
        }
    }
}
