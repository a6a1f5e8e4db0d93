/*
 * Declares an empty class that Settings references through its columnsFilter property.
 */
namespace WelmeVio
{
    public class ColumnsFilter
    {
    }
}
