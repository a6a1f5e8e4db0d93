/*
 * Names three keys: XAML_FILE 0, FORM_DIR 1, PRILELIX_CONN_STR 2.
 */
namespace PelneRix
{
  public enum RegKey
  {
    XAML_FILE,
    FORM_DIR,
    PRILELIX_CONN_STR
  }
}
