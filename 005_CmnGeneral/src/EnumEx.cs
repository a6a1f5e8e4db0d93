/*
 * Enum helpers. CmnDatabaseExt's SqlProcessor names this class through a using alias and calls no
 * member of it yet.
 */
namespace CmnGeneral
{
    public static class EnumEx
    {
    }
}
