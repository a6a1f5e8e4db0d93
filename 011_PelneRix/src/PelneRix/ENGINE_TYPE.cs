/*
 * Lists four engine values; the LocalDB entry follows ENG_UNKNOWN as 3.
 */
namespace PelneRix
{
  public enum ENGINE_TYPE
  {
    ENG_SQL_SERVER,
    ENG_ACCESS,
    ENG_UNKNOWN,
    ENG_SQL_SERVER_LOCALDB
  }
}
