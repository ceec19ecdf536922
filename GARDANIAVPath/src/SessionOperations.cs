/*
 * Resamples polylines into points spaced a fixed distance apart, in two different ways. The PointF
 * overload widens each point to double coordinates and hands off to the CGpoint2D overload. That
 * overload starts at the first input point and places each new point by an arc-line intersection
 * around the last emitted point, with the interval as radius, working segment by segment. It may
 * then append the input's last point. FilterPolyLine instead measures chainage along the path and
 * emits a point at each whole multiple of the interval from the start. Both rely on the Cmds
 * helpers for distances and point placement, and neither keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using GARDANIA.COGO;

namespace GARDANIA.VPath
{
    public static class SessionOperations
    {
        /// <summary>
        /// This method looks through the polyline and determines whether a given length of poly line has a point which corresponds to an even interval
        /// </summary>
        /// <param name="PolyLineToCondition"></param>
        /// <param name="EvenIntervalDistance"></param>
        /// <returns></returns>
        public static List<CGpoint2D> CalculateEvenIntervalsOnPolyLine(List<PointF> PolyLineToCondition, double EvenIntervalDistance)
        {
            // Widens each PointF to doubles so that the CGpoint2D overload does all the work; the
            // caller's list is not modified.
            List<CGpoint2D> Cpoints = new List<CGpoint2D>();
            foreach (PointF P in PolyLineToCondition)
            {
                Cpoints.Add(new CGpoint2D(Convert.ToDouble(P.X), Convert.ToDouble(P.Y)));
            }

            return CalculateEvenIntervalsOnPolyLine(Cpoints, EvenIntervalDistance);
        }

        /// <summary>
        /// Returns points at chainages 0, d, 2d and so on, up to the largest multiple of d not past
        /// the total length, measured along the path rather than point to point. The input needs at
        /// least two points, because the first segment is read before the loop. For a path
        /// (0,0),(10,0),(10,10) with d = 4 the total length is 20, so six points come back, at
        /// chainages 0, 4, 8, 12, 16 and 20.
        /// </summary>
        public static List<CGpoint2D> FilterPolyLine(List<CGpoint2D> PolyLineToFilter, double EvenIntervalDistance)
        {
            List<CGpoint2D> Cpoints = new List<CGpoint2D>();
            double totalLength = 0;
            for (int index = 0; index < PolyLineToFilter.Count() - 1; index++)
            {
                totalLength = totalLength + Cmds.PointsDistance(PolyLineToFilter[index].X, PolyLineToFilter[index].Y, PolyLineToFilter[index + 1].X, PolyLineToFilter[index + 1].Y);
            }
            // Truncating to int gives the count of whole intervals, and the loop below runs ints +
            // 1 times because chainage 0 is included. A length of 19.9 with d = 4 gives 4, so the
            // last point sits at chainage 16 and the 3.9 remainder is dropped.
            int ints = (int)(totalLength / EvenIntervalDistance);

            double ls = 0;
            double l, ll;
            double newPointX;
            double newPointY;
            ls = 0;
            l = 0;
            ll = 0;
            // ls is the chainage wanted, l is the chainage at the start of the current segment and
            // ll is the chainage at its end; index2 is the index of the segment's end point,
            // starting on the first segment.
            int index2 = 1;
            ll = Cmds.PointsDistance(PolyLineToFilter[index2 - 1].X, PolyLineToFilter[index2 - 1].Y, PolyLineToFilter[index2].X, PolyLineToFilter[index2].Y);
            for (int i = 0; i <= ints; i++)
            {
                // Moves forward through the segments until the wanted chainage lies inside the
                // current one. The test is strict, so a chainage equal to a vertex stays on the
                // earlier segment and lands on its end point. In the example, chainage 12 exceeds
                // ll = 10, so l becomes 10, index2 becomes 2 and ll becomes 20.
                while (ls > ll)
                {
                    l = ll;
                    index2++;
                    ll = ll + Cmds.PointsDistance(PolyLineToFilter[index2].X, PolyLineToFilter[index2].Y, PolyLineToFilter[index2 - 1].X, PolyLineToFilter[index2 - 1].Y);
                }

                // Places the point ls - l along the current segment, measured from its start
                // point; for chainage 12 that is 2 along the second segment, giving (10,2).
                Cmds.LocateLine(PolyLineToFilter[index2 - 1].X, PolyLineToFilter[index2 - 1].Y, PolyLineToFilter[index2].X, PolyLineToFilter[index2].Y, ls - l, out newPointX, out newPointY);
                Cpoints.Add(new CGpoint2D(newPointX, newPointY));
                ls = ls + EvenIntervalDistance;
            }
            return Cpoints;
        }

        /// <summary>
        /// Returns points spaced one interval apart, measured in a straight line from each emitted
        /// point, starting with a copy of the first input point. An interval of exactly 999999
        /// skips resampling and returns a copy of every input point. The list must hold at least
        /// one point; with only one point, that point alone is returned.
        /// </summary>
        public static List<CGpoint2D> CalculateEvenIntervalsOnPolyLine(List<CGpoint2D> PolyLineToCondition,double EvenIntervalDistance)
        {
            List<CGpoint2D> NewConditionedPolyLine=new List<CGpoint2D>();
            if (EvenIntervalDistance == 999999)
            {
                foreach (CGpoint2D P in PolyLineToCondition)
                {
                    NewConditionedPolyLine.Add(new CGpoint2D(P.X, P.Y));
                }
                return NewConditionedPolyLine;
            }
            double cc1x;
            double cc1y;
            double cc2x;
            double cc2y;
            double Distance=0;
            double currentDistApx;
            double currentDistApy;
            bool bwhileActive = true;
            NewConditionedPolyLine.Add(new CGpoint2D(PolyLineToCondition[0].X, PolyLineToCondition[0].Y));
            for (int i = 1; i < PolyLineToCondition.Count; i++)
            {
                cc2x = PolyLineToCondition[i].X;
                cc2y = PolyLineToCondition[i].Y;
                cc1x = PolyLineToCondition[i-1].X;
                cc1y = PolyLineToCondition[i-1].Y;

                // Segments shorter than 0.0001 are skipped, so repeated points add nothing and
                // never reach the intersection call.
                if (Cmds.PointsDistance(cc2x, cc2y, cc1x, cc1y) < 0.0001)
                {
                    //newPoision is the same point, ignore this
                }
                else
                {
                    // Keeps emitting points along this segment until the next one would not fall
                    // on it; loopCount caps this at 5000 passes.
                    int loopCount = 0;
                    do
                    {
                        if (loopCount < 5000) //if 5000 iterations reached, probably in infinite loop, break out
                        {
                            currentDistApx = NewConditionedPolyLine.Last().X;
                            currentDistApy = NewConditionedPolyLine.Last().Y;
                            Distance = Cmds.PointsDistance(currentDistApx, currentDistApy, cc2x, cc2y);
                            // When the segment's end point lies within 0.001 of one interval from
                            // the last emitted point, the end point itself is taken and the
                            // segment is done; with an interval of 5, an end point 5.0005 away is
                            // used as it is.
                            if (Math.Abs(Distance - EvenIntervalDistance) < 0.001)
                            {
                                //The next PolyLineToCondition Point is EvenIntervalDistance away
                                NewConditionedPolyLine.Add(new CGpoint2D(cc2x, cc2y));
                                bwhileActive = false;
                            }
                            else
                            {
                                double newPoisionx = 0;
                                double newPoisiony = 0;
                                try
                                {
                                    // The call is given the last emitted point, the interval as
                                    // radius and the segment's two end points, and it returns a
                                    // candidate point and a Distance whose sign decides the next
                                    // step.
                                    Cmds.ArcLinePoints(currentDistApx, currentDistApy, EvenIntervalDistance, cc2x, cc2y, cc1x, cc1y,
                                    COGOConstants.AngularUnits.AU_DEGREES, cc2x, cc2y, COGOConstants.PickSolution.PS_FURTHEST, ref newPoisionx, ref newPoisiony, ref Distance);
                                }
                                catch (Exception)
                                {
                                    bwhileActive = false;
                                    // Inside a do-while, continue jumps to the loop test, so with
                                    // bwhileActive false the loop for this segment ends and
                                    // loopCount is not incremented.
                                    continue;
                                }
                                // A non-negative Distance keeps the new point and tries again from
                                // it; a negative Distance ends the work on this segment and moves
                                // on to the next input point.
                                if (Math.Sign(Distance) != -1)
                                {
                                    NewConditionedPolyLine.Add(new CGpoint2D(newPoisionx, newPoisiony));
                                    bwhileActive = true;
                                }
                                else
                                {
                                    bwhileActive = false;
                                }
                            }
                        }
                        else
                        {
                            bwhileActive = false;
                        }

                        loopCount++;
                    } while (bwhileActive);
                }
            }
            // Appends the last input point when it lies more than 0.001 short of a full interval
            // from the last output point, and is not that point already. With an interval of 5
            // and 3.2 left over it is added, so the output ends where the input ends.
            Distance = Cmds.PointsDistance(NewConditionedPolyLine.Last().X, NewConditionedPolyLine.Last().Y, PolyLineToCondition.Last().X, PolyLineToCondition.Last().Y);
            if(EvenIntervalDistance-Distance>0.001 && Distance>0.001)
            {
                NewConditionedPolyLine.Add(new CGpoint2D(PolyLineToCondition.Last().X, PolyLineToCondition.Last().Y));
            }
            return NewConditionedPolyLine;
        }
    }
}
