// Stand-in for SvgCachedImage of the FFImageLoading.Svg.Forms package: a CachedImage whose
// Source may also be an SVG file. Nothing is rendered here: no renderer draws it.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    /// <summary>A CachedImage that also takes SVG sources.</summary>
    public class SvgCachedImage : CachedImage
    {
    }
}
