using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace GARDANIA.VPath.Vehicles
{
    /// <summary>
    /// The first unit of a vehicle, the one with the steering axle. DKP, DT and MSA belong to the
    /// vehicle; this unit shows them with its own values so they can be edited, dragged and undone
    /// like the others.
    /// </summary>
    public class PrimeMoverUnit : Unit
    {
        /// <summary>
        /// The vehicle's DKP. Editing it here records an undo entry and marks this unit modified.
        /// </summary>
        [XmlIgnore, Browsable(true), Category("01 Geometry"), Description("Half the spacing of the front kingpins, i.e. distance from the vehicle centre line to the kingpin of the steering axle.")]
        public float DKP
        {
            get { return Vehicle.DKP; }
            set { if (value != Vehicle.DKP) { SaveToStack(); Vehicle.dkp = value; NotifyPropertyChanged("DKP"); } }
        }

        /// <summary>
        /// The vehicle's DT (front tyre width).
        /// </summary>
        [XmlIgnore, Browsable(true), Category("01 Geometry"), Description("Width of the front tyres.")]
        public float DT
        {
            get { return Vehicle.DT; }
            set { if (value != Vehicle.DT) { SaveToStack(); Vehicle.dt = value; NotifyPropertyChanged("DT"); } }
        }

        /// <summary>
        /// The vehicle's MSA (maximum steering angle, degrees).
        /// </summary>
        [XmlIgnore, Browsable(true), Category("01 Geometry"), Description("Maximum steering angle of the front wheels in degrees.")]
        public float MSA
        {
            get { return Vehicle.MSA; }
            set { if (value != Vehicle.MSA) { SaveToStack(); Vehicle.msa = value; NotifyPropertyChanged("MSA"); } }
        }

        /// <summary>
        /// Copies the unit's own values, tyre details included, into a new prime mover. DKP, DT and
        /// MSA stay with the vehicle, so the copy takes them from the vehicle it is added to. The
        /// copy starts with an empty undo stack and IsModified false.
        /// </summary>
        public new PrimeMoverUnit Copy()
        {
            return new PrimeMoverUnit()
            {
                AL1 = this.AL1, AL2 = this.AL2, AL3 = this.AL3, AL4 = this.AL4,
                DA1 = this.DA1,
                ATC2 = this.ATC2, ATD2 = this.ATD2, ATW2 = this.ATW2, ATS2 = this.ATS2,
                DA2 = this.DA2,
                ATC3 = this.ATC3, ATD3 = this.ATD3, ATW3 = this.ATW3, ATS3 = this.ATS3,
                DA3 = this.DA3,
                ATC4 = this.ATC4, ATD4 = this.ATD4, ATW4 = this.ATW4, ATS4 = this.ATS4,
                FO = this.FO,
                FTC = this.FTC, FTD = this.FTD, FTW = this.FTW, FTS = this.FTS,
                LA = this.LA,
                ATC1 = this.ATC1, ATD1 = this.ATD1, ATW1 = this.ATW1, ATS1 = this.ATS1,
                LR = this.LR, LT = this.LT, MTA = this.MTA, TR = this.TR,
                TS1 = this.TS1, TS2 = this.TS2, TS3 = this.TS3, TS4 = this.TS4,
                W = this.W,
                IsNotifyChangeEnabled = true
            };
        }

        /// <summary>
        /// The 18 unit values followed by DKP, DT and MSA, so undo restores the front axle too.
        /// Readers of the 18 values ignore the extra ones.
        /// </summary>
        public override string GetStackFormatText()
        {
            return base.GetStackFormatText() + String.Format(" {0:F3} {1:F3} {2:F3}", DKP, DT, MSA);
        }

        /// <summary>
        /// Restores the 18 unit values through LoadParameters, then DKP, DT and MSA.
        /// </summary>
        protected override void LoadFromStack(string undoText)
        {
            string[] values = undoText.Trim().Split(new char[] { ' ' });

            LoadParameters(String.Join(" ", values, 0, 18), false);
            if (values.Length > 20)
            {
                Vehicle.dkp = float.Parse(values[18]);
                Vehicle.dt = float.Parse(values[19]);
                Vehicle.msa = float.Parse(values[20]);
            }
        }
    }
}
