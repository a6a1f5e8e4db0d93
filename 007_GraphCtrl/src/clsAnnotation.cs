using System;
using System.Collections;
using System.Drawing;

namespace GraphCtrl
{
    #region -------------------- Structures, classes, etc -------------------
    // Annotation structure
    public struct structAnnotation
    {
        public int    iCurveNum;        // Curve number being annotated
        public int    iDataPntIndex;    // Index of data point being annotated
        public string strDescription;   // Annotation description
    }

    public enum eAnnotationSize
    {
        NORMAL = 0,
        SMALL
    }

    // Class to manage annotations - creating, deleting, finding...
    #endregion

    class clsAnnotation
    {
        // Annotation storage
          private ArrayList[] m_aalAnnotations;

        // Graphics object for metering text         
        public Graphics m_Graphics;
        public Font     m_fntAnnotation;

        /// <summary>
        /// Constructor
        /// </summary>
        public clsAnnotation()
        {
            // This gives room for curves 0 to 5. Each curve's list stays null until its first note
            // is added, so every reader checks for null.
            m_aalAnnotations = new ArrayList[GraphCtrl.MAXCURVES];
        }

        /// <summary>
        /// Add annotation description to curve at specified data point index
        /// </summary>
        /// <param name="iCurve">Curve to annontate</param>
        /// <param name="iDataPnt">Data point to annotate</param>
        /// <param name="strDesc">Annotation description</param>
        public bool bAdd(int iCurve, int iDataPnt, string strDesc)
        {
            bool bRetVal;
            structAnnotation stAnnotation;

            // Capture annotation info
            stAnnotation.iCurveNum          = iCurve;
            stAnnotation.iDataPntIndex      = iDataPnt;
            stAnnotation.strDescription     = strDesc;

            // Only the upper bound is checked. A negative curve number throws instead of returning
            // false, and the same is true in bChange, bDelete, bGet_next and bFind.
            if (iCurve < m_aalAnnotations.Length)
            {
                // If curve array is null, then create it
                if (m_aalAnnotations[iCurve] == null)
                {
                    m_aalAnnotations[iCurve] = new ArrayList();
                }

                // Add the annotation
                m_aalAnnotations[iCurve].Add(stAnnotation);
                bRetVal = true;
            }
            else
            {
                bRetVal = false;
            }

            return bRetVal;
        }   

        /// <summary>
        /// Change the description of an annotation
        /// </summary>
        /// <param name="iCurve">Curve to annontate</param>
        /// <param name="iDataPnt">Data point to annotate</param>
        /// <param name="strDesc">Annotation description</param>
        public bool bChange(int iCurve, int iDataPnt, string strDesc)
        {
            bool bRetVal = false;

            // check for valid curve number
            if ((iCurve < m_aalAnnotations.Length) && (m_aalAnnotations[iCurve] != null))
            {
                structAnnotation stAnnotation;

                // Search for data point index
                for (int iIndex=0; iIndex < m_aalAnnotations[iCurve].Count; iIndex++)
                {
                    stAnnotation = (structAnnotation) m_aalAnnotations[iCurve][iIndex];
                    
                    // If found
                    if (stAnnotation.iDataPntIndex == iDataPnt)
                    {                
                        // Change description
                        stAnnotation.strDescription = strDesc;
                        // structAnnotation is a value type, so the edited copy has to be written
                        // back into the list. Without this line the list keeps the old
                        // description.
                        m_aalAnnotations[iCurve][iIndex] = stAnnotation;
                        bRetVal = true;
                        break;
                    }
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Delete an annotation
        /// </summary>
        /// <param name="iCurve">Curve to annontate</param>
        /// <param name="iDataPnt">Data point to annotate</param>
        public bool bDelete(int iCurve, int iDataPnt)
        {
            bool bRetVal = false;

            // check for valid curve number
            if ((iCurve < m_aalAnnotations.Length) && (m_aalAnnotations[iCurve] != null))
            {
                structAnnotation stAnnotation;

                // Search for data point index
                for (int iIndex=0; iIndex < m_aalAnnotations[iCurve].Count; iIndex++)
                {
                    stAnnotation = (structAnnotation) m_aalAnnotations[iCurve][iIndex];

                    // If found
                    if (stAnnotation.iDataPntIndex == iDataPnt)
                    {                
                        // Remove it
                        m_aalAnnotations[iCurve].RemoveAt(iIndex);
                        bRetVal = true;
                        break;
                    }
                }
            }

            return bRetVal;        
        }

        /// <summary>
        /// Get next annotation structure
        /// </summary>
        /// <param name="iCurve">Curve</param>
        /// <param name="iIndex">Starting index to search - External function must initialize to zero
        /// to start searching at beginning of annotations - Returns next index to search - when no annotations, negative
        /// will be returned to end search</param>
        /// <param name="stResult">Annotation structure found</param>
        /// <returns>True if valid annotation found - return current index and annotation</returns>
        public bool bGet_next(int iCurve, ref int iIndex, out structAnnotation stResult)
        {
            bool bRetVal = false;

            // Initialize to invalid annotation
            stResult.iDataPntIndex  = -1;
            stResult.strDescription = "";
            stResult.iCurveNum = -1;

            // An empty or missing curve, or an index out of range, returns false. In that case
            // iIndex is left unchanged and stResult holds the -1 values.
            if ((iIndex >= 0) && (iCurve < m_aalAnnotations.Length) && (m_aalAnnotations[iCurve] != null) && (iIndex < m_aalAnnotations[iCurve].Count))
            {
                stResult = (structAnnotation) m_aalAnnotations[iCurve][iIndex];
                
                // Find the next index
                iIndex++;
                if (iIndex >= m_aalAnnotations[iCurve].Count)
                {
                    // When the last note has been returned, the index is set to -1, which fails
                    // the iIndex >= 0 test on the next call. A caller looping while the result is
                    // true gets exactly Count items and then false.
                    iIndex = -1;
                }

                bRetVal  = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Find an annotation for display
        /// </summary>
        /// <param name="iCurve">Curve being displayed</param>
        /// <param name="iDataPnt">Data point index being displayed</param>
        /// <param name="stResult">Annotation found for iCurve and iDataPnt (only valid when returned true)</param>
        /// <returns>bool - true if annotation found for iCurve and iDataPnt</returns>
        public bool bFind(int iCurve, int iDataPnt, out structAnnotation stResult)
        {
            bool bRetVal = false;

            // Initialize to nothing
            stResult.iDataPntIndex  = -1;
            stResult.strDescription = "";
            stResult.iCurveNum = -1;

            // Validate curve number
            if ((iCurve < m_aalAnnotations.Length) && (m_aalAnnotations[iCurve] != null) && (m_aalAnnotations[iCurve].Count > 0))
            {
                // Check each annotation for current curve
                for (int iIndex = 0; iIndex < m_aalAnnotations[iCurve].Count; ++iIndex)
                {
                    // Get the annotation structure
                    stResult = (structAnnotation) m_aalAnnotations[iCurve][iIndex];

                    // Find out the size of the string we are searching for...
                    SizeF szTextSize = m_Graphics.MeasureString(stResult.strDescription, m_fntAnnotation);

                    // Is the point inside this annotation? 
                    //    Find the width of the string in data points
                    if ((iDataPnt >= stResult.iDataPntIndex) && (iDataPnt <= (stResult.iDataPntIndex + (int) szTextSize.Width)))
                    {
                        bRetVal = true;
                        break;
                    }
                }
            }

            return bRetVal;
        }

        /// <summary>
        /// Clear all annotations
        /// </summary>
        public void vClear_all()
        {
            for (int iLoop = 0; iLoop < m_aalAnnotations.Length; ++iLoop)
            {
                if ((m_aalAnnotations[iLoop] != null) && (m_aalAnnotations[iLoop].Count > 0))
                {
                    // The lists are emptied, not set to null, so curves that already had notes
                    // keep their list objects. iNum_annotations then counts them as zero.
                    m_aalAnnotations[iLoop].Clear();
                }
            }
        }

        /// <summary>
        /// Method to find the number of annotations
        /// </summary>
        /// <returns>int - Number of annotations</returns>
        public int iNum_annotations()
        {
            int iCurve; 
            int iNumAnnotations = 0;

            for (iCurve = 0; iCurve < m_aalAnnotations.Length; iCurve++)
            {
                if (m_aalAnnotations[iCurve] != null)
                {
                    // This is the total across all six curves, not the count for a single curve.
                    iNumAnnotations = iNumAnnotations + m_aalAnnotations[iCurve].Count;
                }
            }
            return iNumAnnotations; 
        }
    }
}
