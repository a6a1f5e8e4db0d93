/*
 * Declares an empty settings class that Frsl references through settings.
 */
namespace WelmeVio
{
    public class Settings7
    {
    }
}
