/*
 * Holds one trip zone: its settings, each of which raises Notify when it changes, and an ordered
 * set of shapes. Shapes are created only through the Add methods. Each Add reserves the lowest
 * free integer ID with AssignID, stores a new Shape under that ID and appends the ID to the draw
 * order. DeleteShape releases the ID from all three collections, so a later Add can reuse it.
 * FaultLoop and PreviousFaultLoop share a pair of fields: every FaultLoop write first copies the
 * current value into the previous one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace MCE.Models
{
    class Zone : _BASE
    {
        private eDistanceTypes m_DistanceType;          // What type of distance trip lobes in this zone represent(Real or Positive Sequence Impedance, Log Applied Current, Voltage, Admittance, OR Real or Positive Sequence Impedance ASCOPE)
        private eFaultLoops m_FaultLoop;                // Fault loop(s) to which this zone is applied(A, B, C, AB, BC, CA, ABG, BCG, CAG,  or  ABCG)
        private eFaultLoops m_PreviousFaultLoop;                // Previous Fault loop(s) to which this zone is applied(A, B, C, AB, BC, CA, ABG, BCG, CAG,  or  ABCG)
        private bool m_IsMhoZone;                       // Does this zone include MHO characteristics?  Note that there is no check or calculation done as the shape is input, so the user can create any shape desired for this zone.
        private double m_dTripTime;                       // Trip time in seconds for trips in this zone.
        private bool m_bIsInvertAll;                    // Indicates the "Is Inverted" property should be applied to all shapes.  Used for the Settings Overview GUI
        private string m_Label = "";                            // Character label to be displayed next to the zone in all PlotMouseDraw
        private bool m_bIsActive = true;                       // Enable or disable zone detection.
        private bool m_bIsAutoClose = true;             // Indicates whether three or more shapes should be automatically closed with a straight line from the last shape to the first shape

        /// <summary>
        /// Shapes keyed by the ID that AssignID handed out; the key order here is not the draw
        /// order, which lives in the ordered list.
        /// </summary>
        private Dictionary<int, Shape> m_Shapes = new Dictionary<int, Shape>();

        // Keeps track of the IDs that have been allocated so that they are not reused
        // before they are removed from the set.
        private HashSet<int> m_IdExisted = new HashSet<int>();
        /// <summary>
        /// Draw order of shape IDs: each Add appends and DeleteShape removes, so a reused ID goes
        /// to the end, e.g. IDs 0,1,2 with 1 deleted and then a line added give 0,2,1.
        /// </summary>
        private List<int> m_ShapeIDsInOrderedList = new List<int>();

        /// <summary>
        /// Nothing in this class fills or reads these coordinates; they change only when the
        /// property is set as a whole.
        /// </summary>
        private List<List<double>> m_ShapeCoordinates = new List<List<double>>();


        // Property exposed to user interface.
        public List<List<double>> ShapeCoordinates
        {
            get { return m_ShapeCoordinates; }
            set { m_ShapeCoordinates = value; Notify("Shape Coordinates"); }
        }

        // Note: This returns a reference to m_Shapes so that the caller can directly update shape values stored in this dictionary.
        public Dictionary<int, Shape> Shapes
        {
            get { return m_Shapes; }
        }


        public List<int> ShapeIDsInOrderedList
        {
            // Returns the live list, so a caller that changes it alters the draw order without
            // going through the Add or Delete methods.
            get { return m_ShapeIDsInOrderedList; }
        }

        // Property to get/set whether this zone includes mho characteristics.
        public bool IsMhoZone
        {
            get { return m_IsMhoZone; }
            set { m_IsMhoZone = value; Notify("IsMhoZone"); }
        }

        /// <summary>
        /// Both loop fields start equal, so PreviousFaultLoop reports the constructor value until
        /// FaultLoop is first set; trip time and distance type keep their default values.
        /// </summary>
        public Zone(int fault_loops)
        {
            m_FaultLoop = (eFaultLoops)fault_loops;
            m_PreviousFaultLoop = (eFaultLoops)fault_loops;
        }

        public string dTripTime
        {
            get
            {
                // The field holds seconds as a double; the interface sees and edits it as text,
                // converted by the _HELPERS pair in each direction.
                return MCE.Controllers._HELPERS.DoubleToSuffixString(m_dTripTime);
            }
            set
            {
                m_dTripTime = MCE.Controllers._HELPERS.SuffixStringToDouble(value); Notify("dTripTime");
            }
        }

        public bool IsActive
        {
            get
            {
                return m_bIsActive;
            }
            set
            {
                m_bIsActive = value; Notify("IsActive");
            }
        }

        // Property to determine whether the zone should automatically close three or more shapes or if the user must manually draw the closing line.
        public bool bIsAutoClose
        {
            get
            {
                return m_bIsAutoClose;
            }
            set
            {
                m_bIsAutoClose = value; Notify("bIsAutoClose");
            }
        }

        // Property to determine whether is inverted should be applied to every shape in the zone.
        // This is used for the Settings Overview GUI.
        public bool bIsInvertAll
        {
            get
            {
                return m_bIsInvertAll;
            }
            set
            {
                m_bIsInvertAll = value;
                Notify("bIsInvertAll");
            }
        }

        // Property to get/set label.
        public string Label
        {
            get { return m_Label; }
            set { m_Label = value; Notify("Label"); }
        }
        // Property to get/set distance type.
        public int DistanceType
        {
            get { return (int)m_DistanceType; }
            set { m_DistanceType = (eDistanceTypes)value; Notify("DistanceType"); }
        }
        // Property to get/set fault loops.
        public int FaultLoop
        {
            get { return (int)m_FaultLoop; }
            // The old value is saved before it is overwritten, e.g. a zone built with 3 and then
            // set to 5 gives FaultLoop 5 and PreviousFaultLoop 3; setting 5 again makes both 5.
            // Only FaultLoop raises a notification here.
            set { m_PreviousFaultLoop = m_FaultLoop; m_FaultLoop = (eFaultLoops)value; Notify("FaultLoop"); }
        }

        public int PreviousFaultLoop
        {
            get { return (int)m_PreviousFaultLoop; }
            set { m_PreviousFaultLoop = (eFaultLoops)value; Notify("PreviousFaultLoop"); }
        }

        // Adds a line.
        // Returns the ID of the line added.
        public int AddLine(double x, double y, double angle, bool is_inverted)
        {
            // Reserve the ID first, then store a fresh Shape, set its geometry and record its
            // place in the draw order; the other Add methods follow the same three steps.
            int shape_id = AssignID();
            m_Shapes.Add(shape_id, new Shape());
            m_Shapes[shape_id].SetLine(x, y, angle, is_inverted);

            m_ShapeIDsInOrderedList.Add(shape_id);
            return shape_id;
        }

        // Adds an arc.
        // Returns the ID of the arc added.
        public int AddArc(double x, double y, double radius, double start_angle, double end_angles, int direction, bool is_inverted)
        {
            int shape_id = AssignID();
            m_Shapes.Add(shape_id, new Shape());
            m_Shapes[shape_id].SetArc(x, y, radius, start_angle, end_angles, direction, is_inverted);

            m_ShapeIDsInOrderedList.Add(shape_id);
            return shape_id;
        }

        // Adds a line (specified with desired perpendicular intercept distance and angle).
        // Returns the ID of the line added.
        public int AddLineP(double z, double phi, double angle, bool is_inverted)
        {
            int shape_id = AssignID();
            m_Shapes.Add(shape_id, new Shape());
            m_Shapes[shape_id].SetLineP(z, phi, angle, is_inverted);

            m_ShapeIDsInOrderedList.Add(shape_id);
            return shape_id;
        }

        // Adds an arc (specified with the center at the perpendicular intercept distance and angle).
        // Returns the ID of the arc added.
        public int AddArcP(double z, double phi, double radius, double start_angle, double end_angles, int direction, bool is_inverted)
        {
            int shape_id = AssignID();
            m_Shapes.Add(shape_id, new Shape());
            m_Shapes[shape_id].SetArcP(z, phi, radius, start_angle, end_angles, direction, is_inverted);

            m_ShapeIDsInOrderedList.Add(shape_id);
            return shape_id;
        }

        // Adds a mho.
        // Returns the ID of the mho added.
        public int AddMho(double reach, double offset, double angle)
        {
            int shape_id = AssignID();
            m_Shapes.Add(shape_id, new Shape());
            // A mho takes only reach, offset and angle, with no inversion flag, unlike lines and
            // arcs.
            m_Shapes[shape_id].SetMho(reach, offset, angle);

            m_ShapeIDsInOrderedList.Add(shape_id);
            return shape_id;
        }

        // Changes the type of shape corresponding with the ID provided.
        public void ChangeShapeType(int id, eShapeTypes type)
        {
            // Only the type tag changes, cast to the int that Shape stores; the shape keeps
            // whatever geometry it already had. An unknown ID throws KeyNotFoundException.
            m_Shapes[id].eType = (int)type;
        }

        // Deletes the shape corresponding with the ID provided.
        public void DeleteShape(int id)
        {
            // All three removals tolerate a missing ID and do nothing for it. Releasing the ID
            // from m_IdExisted lets AssignID return it again.
            m_Shapes.Remove(id);
            m_IdExisted.Remove(id);
            m_ShapeIDsInOrderedList.Remove(id);
        }
        
        // Returns the eType of the shape corresponding with the ID provided.
        public eShapeTypes GetShapeType(int id)
        {
            return (eShapeTypes)m_Shapes[id].eType;
        }

        public Shape GetShape(int shape_id)
        {
            // Returns the stored instance itself; an unknown ID throws KeyNotFoundException.
            return m_Shapes[shape_id];
        }

        public void SetShape(int shape_id, Shape shape)
        {
            // Only the dictionary entry is written; the allocated-ID set and the draw order are
            // left unchanged.
            m_Shapes[shape_id] = shape;
        }

        // Returns the lowest available ID.
        private int AssignID()
        {
            // Scans upward from 0 and stops at the first unused ID, which always exists because
            // the set is finite; e.g. with 0, 1 and 3 taken it returns 2 and marks it taken.
            for (int i = 0; ; i++)
            {
                if (!m_IdExisted.Contains(i))
                {
                    m_IdExisted.Add(i);
                    return i;
                }
            }
        }
    }
}
