/*
 * Holds three display flags for ShortCircuitImp, each false unless set.
 */
namespace WelmeVio
{
    public class Settings6
    {
        public bool showLs { get; set; }
        public bool showPF { get; set; }
        public bool showRs { get; set; }
    }
}
