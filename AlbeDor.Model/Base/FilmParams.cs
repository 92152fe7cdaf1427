/*
 * Reads a video file's frame rate, last frame index and duration through Emgu CV's VideoCapture.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;
using System;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace AlbeDor.Model.Base
{
    public struct FilmParams
    {
        public string FullFileName;
        public float Rate;
        public int MaxFrame;
        public float FullDuration;

        public FilmParams(string fullFileName)
        {
            FullFileName = fullFileName;
            Rate = 0;
            MaxFrame = 0;
            FullDuration = 0;
            // If the file is missing, every numeric field stays at zero.
            if (!File.Exists(fullFileName)) return;
            using var capture = new VideoCapture(fullFileName);
            Rate = (float)capture.Get(CapProp.Fps);
            var total = capture.Get(CapProp.FrameCount);
            // Stores the index of the last frame, so 250 frames give 249. The value never goes
            // below 0.
            MaxFrame = Math.Max(0, (int)Math.Floor(total) - 1);
            // Last index divided by rate, rounded to tenths, e.g. 249 / 25 = 9.96, which gives
            // 10.0. A zero rate gives 0 instead of dividing.
            FullDuration = Rate == 0 ? 0 : (float)Math.Round(MaxFrame / Rate, 1);
        }
    }
}
