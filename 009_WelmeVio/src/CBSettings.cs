/*
 * Holds descriptive settings as plain properties; numeric ones are nullable, so an absent value
 * stays null instead of zero.
 */
namespace WelmeVio
{
    public class CBSettings
    {
        public string manufacturer { get; set; }
        public float? scCurrent { get; set; }
        public int? serialNumber { get; set; }
        public int? year { get; set; }
        public float? current { get; set; }
        public string type { get; set; }
        public float? voltage { get; set; }
    }
}
