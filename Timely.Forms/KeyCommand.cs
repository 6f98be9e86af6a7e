/*
 * Defines an enum of five values, Cut through Redo, numbered 0 to 4.
 */
namespace Timely.Forms
{
    public enum KeyCommand
    {
        Cut,
        Copy,
        Paste,
        Undo,
        Redo
    }
}
