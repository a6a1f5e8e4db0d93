/*
 * Base of the models and the chart: Notify raises PropertyChanged for the WPF bindings; the
 * fault loop to fault category map and the zone limit per fault category are shared by all.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace MCE.Models
{
    class _BASE : INotifyPropertyChanged
    {
        public const int MAX_ZONES_PER_FAULT_TYPE = 10;

        /// <summary>
        /// ALL belongs to every category and has no entry; callers test it first.
        /// </summary>
        public static Dictionary<eFaultLoops, eFaultCat> FaultLoopToCat = new Dictionary<eFaultLoops, eFaultCat>()
        {
            { eFaultLoops.LN, eFaultCat.FAULT1N },
            { eFaultLoops.L1N, eFaultCat.FAULT1N },
            { eFaultLoops.L2N, eFaultCat.FAULT1N },
            { eFaultLoops.L3N, eFaultCat.FAULT1N },
            { eFaultLoops.LL, eFaultCat.FAULT12 },
            { eFaultLoops.L1L2, eFaultCat.FAULT12 },
            { eFaultLoops.L2L3, eFaultCat.FAULT12 },
            { eFaultLoops.L3L1, eFaultCat.FAULT12 },
            { eFaultLoops.L1L2L3, eFaultCat.FAULT3PH }
        };

        public event PropertyChangedEventHandler PropertyChanged;

        protected void Notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
