namespace MCE.Models
{
    public enum eShapeTypes
    {
        LINE,
        ARC,
        LINEP,
        ARCP,
        MHO
    }

    public enum eFaultLoops
    {
        ALL,
        LN,      // L-N Fault
        LL,      // L-L Fault
        L1N,     // L1-N Fault
        L2N,     // L2-N Fault
        L3N,     // L3-N Fault
        L1L2L3,  // L1-L2-L3 Fault
        L1L2,    // L1-L2 Fault
        L2L3,    // L2-L3 Fault
        L3L1     // L3-L1 Fault
    }

    public enum eFaultCat
    {
        FAULT1N,
        FAULT12,
        FAULT3PH

    }

    public enum eDistanceTypes
    {
        TRIPPING,
        STARTING,
        EXTENDED,
        NONTRIPPING
    }

    public enum eGroundingFactors
    {
        KL,
        RERL_XEXL,
        Z0Z1

    }
}
