/*
 * Declares an empty settings class that Excitation references through its settings property.
 */
namespace WelmeVio
{
    public class Settings5
    {
    }
}
