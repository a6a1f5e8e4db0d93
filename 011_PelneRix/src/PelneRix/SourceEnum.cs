/*
 * Four source values, from GENERIC at 0 through LIBRARY at 3.
 */
namespace PelneRix
{
  public enum SourceEnum
  {
    GENERIC,
    IMPORTED,
    SCRIPT,
    LIBRARY
  }
}
