/*
 * Declares four values in order: PASS 0, FAIL 1, EMPTY 2, CANCEL 3.
 */
namespace PelneRix
{
  public enum PFE
  {
    PASS,
    FAIL,
    EMPTY,
    CANCEL
  }
}
