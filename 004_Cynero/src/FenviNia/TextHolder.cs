/*
 * A class with a single internal text field.
 */
namespace FenviNia
{
    class TextHolder
    {
        internal string text;
    }
}
