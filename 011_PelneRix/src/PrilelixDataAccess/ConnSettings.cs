/*
 * Holds one process-wide DbClass choice that starts as OleDb until assigned.
 */
namespace PrilelixDataAccess
{
  public enum DbClass
  {
    OleDb,
    Sql
  }

  public static class DbProperties
  {
    public static DbClass Class;
  }


}
