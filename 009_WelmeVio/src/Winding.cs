/*
 * Describes a winding with nullable numeric ratings, tap voltages and indices, two bool flags
 * defaulting to false, and string id and material.
 */
namespace WelmeVio
{
    public class Winding
    {
        public int? index { get; set; }
        public int? type { get; set; }
        public float? phaseGroup { get; set; }
        public bool zero { get; set; }
        public bool auto { get; set; }
        public string id { get; set; }
        /// <summary>
        /// taps is a nullable float while tap and nominalTap are nullable ints, so comparing them
        /// needs a conversion.
        /// </summary>
        public float? taps { get; set; }
        public float? changer { get; set; }
        public float? tapNominalU { get; set; }
        public float? tapFirstU { get; set; }
        public float? tapLastU { get; set; }
        public string material { get; set; }
        public int? tap { get; set; }
        public float? vaRating { get; set; }
        public float? ratedI { get; set; }
        public int? nominalTap { get; set; }
    }
}
