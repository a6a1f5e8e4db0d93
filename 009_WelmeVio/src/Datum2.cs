/*
 * Holds one ContactResistance data row: four nullable readings plus a free-text notes string.
 */
namespace WelmeVio
{
    public class Datum2
    {
        public float? current { get; set; }
        public float? voltage { get; set; }
        public float? resistance { get; set; }
        public float? voltage2 { get; set; }
        public string notes { get; set; }
    }
}
