/*
 * Declares an empty class that Settings references through tipupGraphSettings.
 */
namespace WelmeVio
{
    public class TipupGraphSettings
    {
    }
}
