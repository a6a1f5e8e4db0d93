/*
 * Declares an empty settings class that Magbal references through settings.
 */
namespace WelmeVio
{
    public class Settings8
    {
    }
}
