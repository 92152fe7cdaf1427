/*
 * Holds the photometric data of one luminaire for a visualiser: the azimuth and polar angle
 * tables, the candela table with its maximum, the flux, the power and a fixed rotation. The
 * current azimuthal angle is the only state that changes. Setting it raises both PropertyChanged
 * and AngleChanged, so a view can redraw for that angle.
 */
using AlbeDor.CommonEntities.Drawable;
using AlbeDor.ViewModel.Base;
using System;

namespace AlbeDor.ViewModel.Controls
{
    public class LumVisualiserViewModel : Notifier
    {
        #region Private fields
        private float _azimuthalAngle;
        #endregion

        public event EventHandler AngleChanged;

        #region Constructor
        /// <summary>
        /// Unpacks a descriptor's photometry into the array-based constructor. A null descriptor or
        /// a null Photometry throws a NullReferenceException here.
        /// </summary>
        public LumVisualiserViewModel(LumDescriptor lumDescriptor, double rotation = 0)
            : this(lumDescriptor.Photometry.AzimutAngles,
                   lumDescriptor.Photometry.PolarAngles,
                   lumDescriptor.Photometry.Candels,
                   lumDescriptor.Photometry.MaxCandels,
                   lumDescriptor.LightFlux,
                   lumDescriptor.Power,
                   rotation)
        {

        }

        /// <summary>
        /// candels is the candela table indexed by the azimuthal and polar angles; maxCandels is its
        /// maximum, kept separately for scaling.
        /// </summary>
        public LumVisualiserViewModel(float[] azimutAngles, float[] polarAngles, float[,] candels, float maxCandels, float flux, float power,double rotation)
        {
            AzimutAngles = azimutAngles;
            PolarAngles = polarAngles;
            Candels = candels;
            MaxCandels = maxCandels;
            Flux = flux;
            Power = power;
            Rotation = rotation;
            // With an empty azimuth table the angle stays 0; otherwise it starts at the first
            // entry. No handler can be attached yet, so this only sets the value. A null azimuth
            // array throws here.
            if(AzimutAngles.Length != 0)
            {
                AzimuthalAngle = AzimutAngles[0];
            }
        }
        #endregion

        #region Get, Set
        public float[] AzimutAngles { get; set; }
        public float[] PolarAngles { get; set; }
        public float[,] Candels { get; set; }
        public float MaxCandels { get; set; }
        public float Flux { get; set; }
        public float Power { get; set; }
        public float AzimuthalAngle 
        { 
            get 
            { 
                return _azimuthalAngle; 
            }
            set
            {
                _azimuthalAngle = value;
                NotifyPropertyChanged(nameof(AzimuthalAngle));
                // Handlers receive null as the event data, not EventArgs.Empty.
                AngleChanged?.Invoke(this, null);
            }
        }
        public double Rotation { get; }
        #endregion
    }
}
