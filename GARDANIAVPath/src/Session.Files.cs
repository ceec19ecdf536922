using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;

using GARDANIA.GenioIO;
using GARDANIA.VPathCore;
using GARDANIA.Win.Drawing;


namespace GARDANIA.VPath
{
    /// <summary>
    /// The session's side of the paths picked on the drawing board (spline and IP curves) and of
    /// the files a user drops on the tree or loads: steering points, steering inputs, GENIO
    /// background strings and session files.
    /// </summary>
    public partial class Session
    {
        #region Paths from the drawing board

        /// <summary>
        /// Finds the IP curves path of this name, or creates it and adds it to the session (also
        /// "TempForEnvelope", the middle-click envelope preview), and stores the IPs (grips) and
        /// radii, its shape, and PolyLinePoints from the shape's tangent/arc points at the interval.
        /// </summary>
        /// <param name="name">Path name.</param>
        /// <param name="grips">The IPs, board coordinates.</param>
        /// <param name="ipRadii">One radius per IP.</param>
        /// <param name="ipPoints">The tangent/arc line computed through the IPs.</param>
        /// <param name="interval">Spacing of the steering path points.</param>
        /// <returns>The path name, or "" when the path can't be made.</returns>
        public string UpdateSteeringPathIPcurves(string name, List<PointF> grips, DoubleCollection ipRadii, List<PointF> ipPoints, double interval)
        {
            if (string.IsNullOrEmpty(name) || grips == null || grips.Count < 2 || ipPoints == null || ipPoints.Count < 2 || interval <= 0.0)
                return "";
            SteeringPathIPcurves sp = FindOrAddSteeringPath(name, () => new SteeringPathIPcurves(name, interval, this));
            if (sp == null)
                return "";
            sp.IPPoints = new List<PointF>(grips);
            sp.IPRadii = new DoubleCollection();
            if (ipRadii != null)
            {
                foreach (double r in ipRadii) sp.IPRadii.Add(r);
            }
            sp.EvenIntervalDistance = interval;
            sp.UpdateShape();
            sp.PolyLinePoints = SessionOperations.CalculateEvenIntervalsOnPolyLine(ipPoints, interval);
            return name;
        }

        /// <summary>
        /// Finds the spline path of this name, or creates it and adds it to the session (also
        /// "TempForEnvelope"), and stores the grips, its shape, and PolyLinePoints from the
        /// spline's points at the interval.
        /// </summary>
        /// <param name="name">Path name.</param>
        /// <param name="grips">The spline's control points, board coordinates.</param>
        /// <param name="splinePts">The spline computed through the grips.</param>
        /// <param name="ipInterval">The spacing the spline was computed at.</param>
        /// <param name="interval">Spacing of the steering path points.</param>
        /// <returns>The path name, or "" when the path can't be made.</returns>
        public string UpdateSteeringPathHCUSP(string name, List<PointF> grips, List<PointF> splinePts, double ipInterval, double interval)
        {
            if (string.IsNullOrEmpty(name) || grips == null || grips.Count < 2 || splinePts == null || splinePts.Count < 2 || interval <= 0.0)
                return "";
            SteeringPathHCUSP sp = FindOrAddSteeringPath(name, () => new SteeringPathHCUSP(name, this));
            if (sp == null)
                return "";
            sp.Grips = new List<PointF>(grips);
            if (ipInterval > 0.0) sp.SplineInterval = ipInterval;
            sp.EvenIntervalDistance = interval;
            sp.UpdateShape();
            sp.PolyLinePoints = SessionOperations.CalculateEvenIntervalsOnPolyLine(splinePts, interval);
            return name;
        }

        /// <summary>
        /// The session's path of this name when it is a T; when the session has none of this
        /// name, the one create makes, added to the session. Null when the name belongs to a path
        /// of another type.
        /// </summary>
        private T FindOrAddSteeringPath<T>(string name, Func<T> create) where T : SteeringPathBase
        {
            SteeringPathBase existing = GetSteeringPathByName(name);
            if (existing != null)
                return existing as T;
            T sp = create();
            SessionSteeringPaths.Add(sp);
            return sp;
        }

        #endregion

        #region Dropped and loaded files

        /// <summary>
        /// What a dropped file holds: "VPSESSION" (a .vpsession file), "GENIO" (first line GENIO),
        /// "VPATH" (steering points: lines of at least five numbers, X Y - - bearing),
        /// "STEERINGINPUTS" (lines of three or four numbers, N STEP STEER) or "UNKNOWN".
        /// Blank lines and "*" lines are not counted.
        /// </summary>
        public string LoadDroppedFile(string fileSpec)
        {
            if (!File.Exists(fileSpec)) return "UNKNOWN";
            if (string.Equals(Path.GetExtension(fileSpec), ".vpsession", StringComparison.OrdinalIgnoreCase)) return "VPSESSION";
            try
            {
                if (GenioReader.IsGenioFile(fileSpec)) return "GENIO";
                int minFields = int.MaxValue;
                int maxFields = 0;
                foreach (string line in File.ReadLines(fileSpec))
                {
                    string trimmed = line.Trim();
                    if (trimmed.Length == 0 || trimmed.StartsWith("*")) continue;
                    string[] fields = trimmed.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    double value;
                    // The core's loaders parse in the current culture, so the check does too.
                    if (!fields.All(f => double.TryParse(f, NumberStyles.Float, CultureInfo.CurrentCulture, out value))) return "UNKNOWN";
                    minFields = Math.Min(minFields, fields.Length);
                    maxFields = Math.Max(maxFields, fields.Length);
                }
                if (maxFields == 0) return "UNKNOWN";
                if (minFields >= 5) return "VPATH";
                if (minFields >= 3 && maxFields <= 4) return "STEERINGINPUTS";
            }
            catch (Exception)
            {
            }
            return "UNKNOWN";
        }

        /// <summary>
        /// Makes a new spline (HCUSP) path through the points of a steering points file (the
        /// core's Load_SteeringPoints form: X Y - - bearing per line) and adds it to the session.
        /// The spline's grips are board coordinates: the file's world points less the session
        /// translation, which is first set from the first point when it is still unset.
        /// </summary>
        /// <returns>The new path's name, or "" when the file has fewer than two points or can't be read.</returns>
        public string LoadVPathRunFile(string fileSpec)
        {
            SteeringPath steeringPoints = new SteeringPath();
            try
            {
                steeringPoints.Load_SteeringPoints(fileSpec);
            }
            catch (Exception)
            {
                return "";
            }
            if (steeringPoints.SteeringPoints.Count < 2) return "";

            SetTranslationIfUnset(steeringPoints.SteeringPoints[0].P.X, steeringPoints.SteeringPoints[0].P.Y);
            List<PointF> grips = new List<PointF>();
            foreach (SteeringPoint point in steeringPoints.SteeringPoints)
            {
                PointF grip = new PointF((float)(point.P.X - SessionSettings.TranslateDistanceX), (float)(point.P.Y - SessionSettings.TranslateDistanceY));
                // Repeated points would give the spline a zero-length span.
                if (grips.Count == 0 || grips.Last() != grip) grips.Add(grip);
            }
            if (grips.Count < 2) return "";

            string name = GetSteeringPathName(Path.GetFileNameWithoutExtension(fileSpec));
            SteeringPathHCUSP sp = new SteeringPathHCUSP(name, this);
            sp.Grips = grips;
            sp.ProcessAlignmentGeometry();
            SessionSteeringPaths.Add(sp);
            return name;
        }

        /// <summary>
        /// Board coordinates (spline and IP curves paths) are world coordinates less the session
        /// translation. While it is unset (both within 0.001 of zero) it is set from the first
        /// world point brought onto the board, in whole units, as for the background strings, so
        /// large world coordinates keep their precision on the board.
        /// </summary>
        internal void SetTranslationIfUnset(double worldX, double worldY)
        {
            if (Math.Abs(SessionSettings.TranslateDistanceX) < 0.001 && Math.Abs(SessionSettings.TranslateDistanceY) < 0.001)
            {
                SessionSettings.TranslateDistanceX = (int)worldX;
                SessionSettings.TranslateDistanceY = (int)worldY;
            }
        }

        /// <summary>
        /// Reads the strings of a GENIO file into the background strings (added to those already
        /// there), in the background string colour.
        /// </summary>
        /// <returns>"n background strings loaded from …" when strings were read, else why not.</returns>
        public string LoadVPathGenio(string fileSpec)
        {
            List<GenioString> strings;
            try
            {
                strings = GenioReader.ReadFile(fileSpec);
            }
            catch (Exception x)
            {
                return "GENIO file not read: " + x.Message;
            }
            if (strings.Count == 0) return "No strings found in the GENIO file " + Path.GetFileName(fileSpec);

            foreach (GenioString gs in strings)
            {
                InputString inputString = new InputString(gs.Label);
                inputString.Colour = SessionSettings.BackgroundStringColor;
                foreach (GenioPoint p in gs.Points)
                    inputString.Points.Add(new CGpoint2D(p.X, p.Y));
                BackGroundStrings.Add(inputString);
            }
            return string.Format("{0} background strings loaded from {1}", strings.Count, Path.GetFileName(fileSpec));
        }

        #endregion
    }
}
