/*
 * Holds five display flags for LoadLoss, each false unless explicitly set.
 */
namespace WelmeVio
{
    public class Settings9
    {
        public bool showZ { get; set; }
        public bool showXp { get; set; }
        public bool showLp { get; set; }
        public bool showPF { get; set; }
        public bool showPower { get; set; }
    }
}
