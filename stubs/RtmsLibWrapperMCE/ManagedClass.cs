/*
 * Stand-in for RtmsLibWrapperMCE.ManagedClass, the managed wrapper around the native RTMSLIB that
 * 008 MCE (MainWindow.DrawWithRTMSlib) calls to turn a zone's characteristic into points. Only the
 * members that it calls are here. It reads the string that FileController.GenerateParamStrings builds:
 *   2|0|<line angle>|<label>|0/<reach>/<angle>/<offset>/<invert>|            (mho zone)
 *   2|0|<line angle>|<label>|3/<autoclose>/<invert>|<shape>|<shape>|...      (other zones)
 * with the shapes 4/x/y/angle/<left> (line), 5/x/y/R/start/end/<0 CCW, 1 CW>/<left> (arc) and
 * 0/<reach>/<angle>/<offset>/<left> (mho circle); <left> is 1 for a shape that is not inverted.
 * Each shape is followed in its own direction (a line along its angle, an arc from start to end, a
 * mho circle counter-clockwise from its reach point); an inverted shape is followed backwards.
 * Neighbouring shapes are cut at their crossing nearest to where they meet, or joined by a straight
 * line where they don't cross; the open ends of lines run out to a far distance. Auto-close, with
 * three or more shapes, joins the last shape to the first as well; invert gives the whole boundary
 * the other way round. The reply is "OK:[x, y; x, y; ...];" (the caller cuts off the 4 leading and
 * 2 trailing characters). The fault category, zone index and grounding factor are not used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RtmsLibWrapperMCE
{
    public class ManagedClass : IDisposable
    {
        private const double FAR_DISTANCE = 9999999999d;
        private const double ARC_STEP_DEGREES = 2.0;
        private const double EPSILON = 1e-9;

        /// <summary>
        /// A line (point X/Y, direction Angle) or an arc (centre X/Y, Radius, Start angle and a
        /// signed Sweep, positive counter-clockwise).
        /// </summary>
        private class Element
        {
            public bool bIsArc;
            public double dX, dY, dAngle, dRadius, dStart, dSweep;

            public double[] StartPoint()
            {
                return bIsArc ? OnCircle(dStart) : new[] { dX - FAR_DISTANCE * Cos(dAngle), dY - FAR_DISTANCE * Sin(dAngle) };
            }

            public double[] EndPoint()
            {
                return bIsArc ? OnCircle(dStart + dSweep) : new[] { dX + FAR_DISTANCE * Cos(dAngle), dY + FAR_DISTANCE * Sin(dAngle) };
            }

            public double[] OnCircle(double angle)
            {
                return new[] { dX + dRadius * Cos(angle), dY + dRadius * Sin(angle) };
            }
        }

        public ManagedClass()
        {
        }

        public string CallOPrilelixTheoRio(string paramString, int faultCat, int zoneNdx, double fGCMagOrR, double fGCAngOrX)
        {
            List<Element> lElements = new List<Element>();
            bool bAutoClose = false, bInvert = false, bHasShapeList = false;

            string[] fields = paramString.Split('|');
            for (int i = 4; i < fields.Length; i++)
            {
                if (fields[i].Trim().Length == 0)
                    continue;
                double[] v = fields[i].Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(x => double.Parse(x, CultureInfo.CurrentCulture)).ToArray();
                switch ((int)v[0])
                {
                    case 3:
                        bHasShapeList = true;
                        bAutoClose = v[1] != 0;
                        bInvert = v[2] != 0;
                        break;
                    case 0:
                        // A mho zone's last field is the zone's invert flag; in a shape list it is <left>.
                        if (!bHasShapeList)
                            bInvert = v[4] != 0;
                        double reach = v[1], angle = v[2], offset = v[3];
                        lElements.Add(new Element
                        {
                            bIsArc = true,
                            dX = (reach - offset) / 2 * Cos(angle),
                            dY = (reach - offset) / 2 * Sin(angle),
                            dRadius = Math.Abs(reach + offset) / 2,
                            dStart = angle,
                            dSweep = (bHasShapeList && v[4] == 0) ? -360 : 360
                        });
                        break;
                    case 4:
                        lElements.Add(new Element { dX = v[1], dY = v[2], dAngle = v[4] == 0 ? v[3] + 180 : v[3] });
                        break;
                    case 5:
                        double sweep = v[6] == 0 ? Positive360(v[5] - v[4]) : -Positive360(v[4] - v[5]);
                        bool reversed = v[7] == 0;
                        lElements.Add(new Element
                        {
                            bIsArc = true,
                            dX = v[1],
                            dY = v[2],
                            dRadius = v[3],
                            dStart = reversed ? v[4] + sweep : v[4],
                            dSweep = reversed ? -sweep : sweep
                        });
                        break;
                }
            }

            List<double[]> lPoints = Trace(lElements, bAutoClose && lElements.Count >= 3);
            if (bInvert)
                lPoints.Reverse();

            return "OK:[" + string.Join("; ", lPoints.Select(p =>
                p[0].ToString("R", CultureInfo.InvariantCulture) + ", " + p[1].ToString("R", CultureInfo.InvariantCulture))) + "];";
        }

        public void Dispose()
        {
            // Nothing native is held.
        }

        /// <summary>
        /// The boundary through all elements in order: element i runs from where it meets
        /// element i-1 to where it meets element i+1.
        /// </summary>
        private static List<double[]> Trace(List<Element> elements, bool is_closed)
        {
            int n = elements.Count;
            double[][] junctions = new double[n][];
            for (int i = 0; i < n; i++)
            {
                if (i < n - 1 || is_closed)
                    junctions[i] = Junction(elements[i], elements[(i + 1) % n]);
            }

            List<double[]> lPoints = new List<double[]>();
            for (int i = 0; i < n; i++)
            {
                Element e = elements[i];
                double[] entry = (i > 0) ? junctions[i - 1] : (is_closed ? junctions[n - 1] : null);
                double[] exit = junctions[i];
                List<double[]> piece = new List<double[]>();
                if (!e.bIsArc)
                {
                    piece.Add(entry ?? e.StartPoint());
                    piece.Add(exit ?? e.EndPoint());
                }
                else
                {
                    double from = (entry == null) ? e.dStart : Atan2(entry[1] - e.dY, entry[0] - e.dX);
                    double sweep = e.dSweep;
                    if (entry != null || exit != null)
                    {
                        double to = (exit == null) ? e.dStart + e.dSweep : Atan2(exit[1] - e.dY, exit[0] - e.dX);
                        sweep = (e.dSweep > 0) ? Positive360(to - from) % 360 : -(Positive360(from - to) % 360);
                    }
                    int steps = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / ARC_STEP_DEGREES));
                    for (int k = 0; k <= steps; k++)
                        piece.Add(e.OnCircle(from + sweep * k / steps));
                    if (entry != null)
                        piece[0] = entry;
                    if (exit != null)
                        piece[steps] = exit;
                }
                foreach (double[] p in piece)
                {
                    if (lPoints.Count == 0 || !Same(lPoints[lPoints.Count - 1], p))
                        lPoints.Add(p);
                }
            }
            if (is_closed && lPoints.Count > 1 && !Same(lPoints[0], lPoints[lPoints.Count - 1]))
                lPoints.Add(lPoints[0]);
            return lPoints;
        }

        /// <summary>
        /// The crossing of a and b nearest to where they are meant to meet (the end of an arc a or
        /// the start of an arc b), or null where they don't cross.
        /// </summary>
        private static double[] Junction(Element a, Element b)
        {
            List<double[]> candidates = Crossings(a, b);
            if (candidates.Count == 0)
                return null;
            double[] target;
            if (a.bIsArc && b.bIsArc)
            {
                double[] end = a.EndPoint(), start = b.StartPoint();
                target = new[] { (end[0] + start[0]) / 2, (end[1] + start[1]) / 2 };
            }
            else
            {
                target = b.bIsArc ? b.StartPoint() : a.EndPoint();
            }
            return candidates.OrderBy(p => Math.Pow(p[0] - target[0], 2) + Math.Pow(p[1] - target[1], 2)).First();
        }

        private static List<double[]> Crossings(Element a, Element b)
        {
            List<double[]> lResult = new List<double[]>();
            if (!a.bIsArc && !b.bIsArc)
            {
                double ux = Cos(a.dAngle), uy = Sin(a.dAngle), vx = Cos(b.dAngle), vy = Sin(b.dAngle);
                double cross = ux * vy - uy * vx;
                if (Math.Abs(cross) > EPSILON)
                {
                    double t = ((b.dX - a.dX) * vy - (b.dY - a.dY) * vx) / cross;
                    lResult.Add(new[] { a.dX + t * ux, a.dY + t * uy });
                }
            }
            else if (a.bIsArc != b.bIsArc)
            {
                Element line = a.bIsArc ? b : a, arc = a.bIsArc ? a : b;
                double ux = Cos(line.dAngle), uy = Sin(line.dAngle);
                double dx = line.dX - arc.dX, dy = line.dY - arc.dY;
                double half_b = dx * ux + dy * uy;
                double disc = half_b * half_b - (dx * dx + dy * dy - arc.dRadius * arc.dRadius);
                if (disc >= 0)
                {
                    foreach (double t in new[] { -half_b - Math.Sqrt(disc), -half_b + Math.Sqrt(disc) })
                        lResult.Add(new[] { line.dX + t * ux, line.dY + t * uy });
                }
            }
            else
            {
                double dx = b.dX - a.dX, dy = b.dY - a.dY;
                double d = Math.Sqrt(dx * dx + dy * dy);
                if (d > EPSILON && d <= a.dRadius + b.dRadius && d >= Math.Abs(a.dRadius - b.dRadius))
                {
                    double along = (a.dRadius * a.dRadius - b.dRadius * b.dRadius + d * d) / (2 * d);
                    double h = Math.Sqrt(Math.Max(0, a.dRadius * a.dRadius - along * along));
                    double mx = a.dX + along * dx / d, my = a.dY + along * dy / d;
                    lResult.Add(new[] { mx - h * dy / d, my + h * dx / d });
                    lResult.Add(new[] { mx + h * dy / d, my - h * dx / d });
                }
            }
            return lResult;
        }

        private static bool Same(double[] p, double[] q)
        {
            return Math.Abs(p[0] - q[0]) < EPSILON && Math.Abs(p[1] - q[1]) < EPSILON;
        }

        /// <summary>
        /// The angle brought into (0, 360].
        /// </summary>
        private static double Positive360(double angle)
        {
            angle %= 360;
            return angle <= 0 ? angle + 360 : angle;
        }

        private static double Cos(double degrees)
        {
            return Math.Cos(degrees * Math.PI / 180);
        }

        private static double Sin(double degrees)
        {
            return Math.Sin(degrees * Math.PI / 180);
        }

        private static double Atan2(double y, double x)
        {
            return Math.Atan2(y, x) * 180 / Math.PI;
        }
    }
}
