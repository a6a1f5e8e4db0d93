/*
 * Keeps up to three saved test setups, each a snapshot of the test-part and winding fields of a
 * frmExtTest form, and copies them back into that form on request. vAdd stores the form's current
 * fields in the first free slot, unless a stored slot already has the same test part, and leaves
 * m_iCurrentIndex on the new slot. bRetrieve moves m_iCurrentIndex forward or back with
 * wrap-around and restores the slot it lands on. bGet_test_setup restores the first slot whose
 * test part matches. The form's fields are the shared state: they must hold the setup before vAdd,
 * and each restore overwrites them along with three flags of its m_clsMeasRes.
 */
namespace PelroTo
{
    public class clsTestSetup
    {

        /// <summary>
        /// Fixed at three slots. A slot counts only while its bHasData is set, so values left in a
        /// cleared slot are ignored rather than erased.
        /// </summary>
        private structTestSetup[] m_structTestSetup = new structTestSetup[3];

        /// <summary>
        /// Slot last filled by vAdd or reached by bRetrieve. bRetrieve steps from this value, so
        /// browsing continues from the newest added setup.
        /// </summary>
        public int m_iCurrentIndex;   //0-1-2
        public frmExtTest m_frmExtTest;

        public int NumTestSetups => m_structTestSetup.Length;

        public struct structTestSetup
        {
            /// <summary>
            /// Only this flag is cleared on reset, so it alone decides whether the other fields are
            /// meaningful.
            /// </summary>
            public bool bHasData;
            public int iTestPartH;
            public int iTestPartX;
            public string strTestAsH;
            public string strTestAsX;
            public short iNumHWindingsHighlighted;
            public short iNumXWindingsHighlighted;
            public ushort uHTestWindings;
            public ushort uXTestWindings;
            public int iTestPartWinding2H;
            public int iTestPartWinding2X;
            public bool b2WindingsAtOnce;
            public bool b2HWindings;
            public bool b2XWindings;
        }

        public clsTestSetup(frmExtTest frm)
        {
            this.m_frmExtTest = frm;
            // All three slots start empty, so the first vAdd fills slot 0.
            m_structTestSetup[0].bHasData = false;
            m_structTestSetup[1].bHasData = false;
            m_structTestSetup[2].bHasData = false;
        }

        public void vReset()
        {
            // The other stored values stay in place but are not read again until vAdd overwrites
            // the slot.
            m_structTestSetup[0].bHasData = false;
            m_structTestSetup[1].bHasData = false;
            m_structTestSetup[2].bHasData = false;
        }

        public void vAdd()
        {
            int iIndex;
            bool bHasInfo2WindingsAtOnce = false;

            // A setup whose test part is already stored is dropped without a message, and
            // m_iCurrentIndex is left unchanged.
            if (bIs_duplicate())
                return;

            // If any stored setup tests two windings at once, slot 2 is withheld below, so only
            // two setups are kept in that case.
            if (m_structTestSetup[0].bHasData && m_structTestSetup[0].b2WindingsAtOnce)
                bHasInfo2WindingsAtOnce = true;
            else if (m_structTestSetup[1].bHasData && m_structTestSetup[1].b2WindingsAtOnce)
                bHasInfo2WindingsAtOnce = true;
            else if (m_structTestSetup[2].bHasData && m_structTestSetup[2].b2WindingsAtOnce)
                bHasInfo2WindingsAtOnce = true;

            //find first unused index
            if (m_structTestSetup[0].bHasData == false)
                iIndex = 0;
            else if (m_structTestSetup[1].bHasData == false)
                iIndex = 1;
            else if (m_structTestSetup[2].bHasData == false && bHasInfo2WindingsAtOnce == false)
                iIndex = 2;
            else
                iIndex = -1;

            //test if a free index was found
            if (iIndex >= 0 && iIndex < m_structTestSetup.Length)
            {
                // Reached only when a free slot was found. When all usable slots are full, iIndex
                // is -1 and the request is ignored.
                m_iCurrentIndex = iIndex;
                m_structTestSetup[m_iCurrentIndex].bHasData = true;
                // Field-for-field copy of the form's state. vGet_test_setup_item copies the same
                // fields back, so a field added here must be added there too.
                m_structTestSetup[m_iCurrentIndex].iTestPartH = m_frmExtTest.m_iTestPartH;
                m_structTestSetup[m_iCurrentIndex].iTestPartX = m_frmExtTest.m_iTestPartX;
                m_structTestSetup[m_iCurrentIndex].strTestAsH = m_frmExtTest.m_strTestAsH;
                m_structTestSetup[m_iCurrentIndex].strTestAsX = m_frmExtTest.m_strTestAsX;

                m_structTestSetup[m_iCurrentIndex].iNumHWindingsHighlighted = m_frmExtTest.m_iNumHWindingsHighlighted;
                m_structTestSetup[m_iCurrentIndex].iNumXWindingsHighlighted = m_frmExtTest.m_iNumXWindingsHighlighted;
                m_structTestSetup[m_iCurrentIndex].uHTestWindings = m_frmExtTest.m_uHTestWindings;
                m_structTestSetup[m_iCurrentIndex].uXTestWindings = m_frmExtTest.m_uXTestWindings;

                m_structTestSetup[m_iCurrentIndex].iTestPartWinding2H = m_frmExtTest.m_iTestPartWinding2H;
                m_structTestSetup[m_iCurrentIndex].iTestPartWinding2X = m_frmExtTest.m_iTestPartWinding2X;
                m_structTestSetup[m_iCurrentIndex].b2WindingsAtOnce = m_frmExtTest.m_b2WindingsAtOnce;
                m_structTestSetup[m_iCurrentIndex].b2HWindings = m_frmExtTest.m_b2HWindings;
                m_structTestSetup[m_iCurrentIndex].b2XWindings = m_frmExtTest.m_b2XWindings;
            }
        }  //public void vAdd()

        public bool bRetrieve(int iDir)  //returns false if the selected item has no data
        {
            bool bRetval;
            int iNumItemsUsed;

            // If slot 0 or 1 holds a two-winding setup, browsing cycles over two slots only. For
            // example, with index 1 and iDir 1, the index goes to 2 and wraps to 0.
            if ((m_structTestSetup[0].bHasData && m_structTestSetup[0].b2WindingsAtOnce) || (m_structTestSetup[1].bHasData && m_structTestSetup[1].b2WindingsAtOnce))
                iNumItemsUsed = m_structTestSetup.Length - 1;
            else
                iNumItemsUsed = m_structTestSetup.Length;

            // With iDir 0 the index stays put and the current slot is simply reloaded. For
            // example, with index 0, iDir -1 and three items in use, the index becomes 2.
            if (iDir < 0)
            {
                m_iCurrentIndex--;
                if (m_iCurrentIndex < 0)
                    m_iCurrentIndex = iNumItemsUsed - 1;    //wrap around
            }
            else if (iDir > 0)
            {
                m_iCurrentIndex++;
                if (m_iCurrentIndex >= iNumItemsUsed)
                    m_iCurrentIndex = 0;    //wrap around
            }

            // Assignment inside the test. An empty slot returns false and leaves the form
            // untouched, but m_iCurrentIndex has still moved.
            if (bRetval = m_structTestSetup[m_iCurrentIndex].bHasData)
                vGet_test_setup_item(m_iCurrentIndex);

            return bRetval;
        }

        /// <summary>
        /// Besides the form's own fields, the three winding flags are also pushed into
        /// m_clsMeasRes, so both hold the same values after a restore.
        /// </summary>
        private void vGet_test_setup_item(int iIndex)
        {
            m_frmExtTest.m_iTestPartH = m_structTestSetup[iIndex].iTestPartH;
            m_frmExtTest.m_iTestPartX = m_structTestSetup[iIndex].iTestPartX;
            m_frmExtTest.m_strTestAsH = m_structTestSetup[iIndex].strTestAsH;
            m_frmExtTest.m_strTestAsX = m_structTestSetup[iIndex].strTestAsX;

            m_frmExtTest.m_iNumHWindingsHighlighted = m_structTestSetup[iIndex].iNumHWindingsHighlighted;
            m_frmExtTest.m_iNumXWindingsHighlighted = m_structTestSetup[iIndex].iNumXWindingsHighlighted;
            m_frmExtTest.m_uHTestWindings = m_structTestSetup[iIndex].uHTestWindings;
            m_frmExtTest.m_uXTestWindings = m_structTestSetup[iIndex].uXTestWindings;

            m_frmExtTest.m_iTestPartWinding2H = m_structTestSetup[iIndex].iTestPartWinding2H;
            m_frmExtTest.m_iTestPartWinding2X = m_structTestSetup[iIndex].iTestPartWinding2X;
            m_frmExtTest.m_b2WindingsAtOnce = m_structTestSetup[iIndex].b2WindingsAtOnce;
            m_frmExtTest.m_b2HWindings = m_structTestSetup[iIndex].b2HWindings;
            m_frmExtTest.m_b2XWindings = m_structTestSetup[iIndex].b2XWindings;

            m_frmExtTest.m_clsMeasRes.m_b2HWindings = m_structTestSetup[iIndex].b2HWindings;
            m_frmExtTest.m_clsMeasRes.m_b2XWindings = m_structTestSetup[iIndex].b2XWindings;
            m_frmExtTest.m_clsMeasRes.m_b2WindingsAtOnce = m_structTestSetup[iIndex].b2WindingsAtOnce;
        }

        private bool bIs_duplicate()
        {
            bool bRetval = false;

            // A slot matches when its H part equals the form's. When the form's H part is 0, the X
            // part must also match. For example, form H=0 and X=5 against a slot with H=0 and X=3
            // is not a duplicate.
            if ((m_structTestSetup[0].bHasData && m_structTestSetup[0].iTestPartH == m_frmExtTest.m_iTestPartH && (m_frmExtTest.m_iTestPartH != 0 || m_structTestSetup[0].iTestPartX == m_frmExtTest.m_iTestPartX)) ||
                (m_structTestSetup[1].bHasData && m_structTestSetup[1].iTestPartH == m_frmExtTest.m_iTestPartH && (m_frmExtTest.m_iTestPartH != 0 || m_structTestSetup[1].iTestPartX == m_frmExtTest.m_iTestPartX)) ||
                (m_structTestSetup[2].bHasData && m_structTestSetup[2].iTestPartH == m_frmExtTest.m_iTestPartH && (m_frmExtTest.m_iTestPartH != 0 || m_structTestSetup[2].iTestPartX == m_frmExtTest.m_iTestPartX)))
                    bRetval = true;

            return bRetval;
        }

        /// <summary>
        /// Restores the first slot in index order whose H part equals a positive iTestPartH, or
        /// whose X part equals a positive iTestPartX. Arguments of zero or less never match.
        /// m_iCurrentIndex is not changed, and the method returns false when no slot matches.
        /// </summary>
        public bool bGet_test_setup(int iTestPartH, int iTestPartX)
        {
            bool bRetval = false;

            for (int ii = 0; ii < m_structTestSetup.Length; ii++)
            {
                if (m_structTestSetup[ii].bHasData &&
                    ((iTestPartH > 0 && m_structTestSetup[ii].iTestPartH == iTestPartH) ||
                    (iTestPartX > 0 && m_structTestSetup[ii].iTestPartX == iTestPartX)))
                {
                    vGet_test_setup_item(ii);
                    bRetval = true;
                    break;
                }
            }

            return bRetval;
        }

    }  //public class clsTestSetup
}  //namespace PelroTo
