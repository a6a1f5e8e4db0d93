/*
 * Enumerates six elements from MANUAL at 0; trailing NUM equals 6.
 */
namespace PelneRix
{
  public enum ELEMENTS
  {
    MANUAL = 0,
    SHORT_TIME,
    LONG_TIME,
    INSTANT,
    GROUND_FAULT,
    REPORT,
    NUM,
  }
}
