/*
 * Measures the display width of text in a given font and size.
 */
namespace Timely.Forms.Services
{
    public interface IFeatureService
    {
        double CalculateTextWidth(string text, string fontFamily, double size);
    }
}
