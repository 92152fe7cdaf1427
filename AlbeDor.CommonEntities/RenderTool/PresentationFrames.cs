/*
 * Records a sequence of presentation frames, each a camera setup plus a list of lights, and saves
 * or loads them as JSON. AddFrame stores a copy, so later changes to the caller's Frame2 object do
 * not reach the list. Save serializes the whole object with Newtonsoft.Json. Load fills this
 * instance in place and returns false when the file does not exist.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace AlbeDor.CommonEntities.RenderTool
{
    public struct CameraData
    {
        public System.Numerics.Vector3 From;        // camera From coordinate
        public System.Numerics.Vector3 To;          // camera To coordinate
        public System.Numerics.Vector3 Up;          // camera Up vector
        public float Fov;                           // camera field of view (radians)
        public float NearPlane;
        public float FarPlane;
        public string Name;
        /// <summary>
        /// Camera at the origin looking at the origin, up along +Y, Fov of PI/4, depth range 0 to
        /// 1, and a null Name.
        /// </summary>
        public static CameraData Default()
        {
            return new CameraData
            {
                From = System.Numerics.Vector3.Zero,
                To = System.Numerics.Vector3.Zero,
                Up = System.Numerics.Vector3.UnitY,
                Fov = (float)(System.Math.PI / 4.0),
                NearPlane = 0,
                FarPlane = 1
            };
        }
    }
    public class Frame2
    {
        public List<LightData> Lights = new List<LightData>();
        public CameraData Camera = CameraData.Default();

        public Frame2()
        {
            Lights = new List<LightData>();
        }
        /// <summary>
        /// Copies into a new Lights list and a by-value copy of the CameraData struct, so adding or
        /// removing lights on either frame does not affect the other.
        /// </summary>
        public Frame2(Frame2 frame)
        {
            Lights = new List<LightData>(frame.Lights);
            Camera = frame.Camera;
        }
    }

    public class PresentationFrames
    {
        public readonly List<Frame2> Frames = new List<Frame2>();

        public void AddFrame(Frame2 frame)
        {
            Frames.Add(new Frame2(frame)); 
        }
        public void Save(string fileName)
        {
            // A null or empty name throws before any file is touched.
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentException("fileName");
            File.WriteAllText(fileName, JsonConvert.SerializeObject(this));
        }

        public bool Load(string fileName)
        {
            if (!File.Exists(fileName))
                return false;
            // PopulateObject reuses the existing readonly Frames list, so loaded frames are added
            // after any frames already in it.
            JsonConvert.PopulateObject(File.ReadAllText(fileName), this);
            return true;
        }
    }
}
