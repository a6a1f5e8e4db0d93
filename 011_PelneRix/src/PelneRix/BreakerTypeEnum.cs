/*
 * Declares three breaker type values, numbered 0 to 2.
 */
namespace PelneRix
{
  public enum BreakerTypeEnum
  {
    AIR_FRAME,
    MOLDED_CASE,
    GENERIC
  }
}
