/*
 * Holds the DXF converter's shared pieces: line thickness and extrusion constants, the loaded
 * netDxf document, a progress event carrying an int, and the extension without its dot. The enum
 * names DXF entity kinds.
 */
using System.Numerics;
using AlbeDor.CommonEntities.Cache;
using netDxf;
using netDxf.Entities;
using netDxf.Blocks;
using System;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.Core.Services.Importer.Converters
{
    enum EntityType { Line, PolyLine, LWPolyLine, Circle, Ellipse, Arc, Spline, MultiLine, Block}

    internal partial class DXFConverter : IConverter
    {
        private const float LineThickness = 1f;
        private const float StandardExtrusion = 20;
        private DxfDocument _dxf;

        public event Action<int> ProgressChanged;

        public const string DxfExtension = "dxf";
    }
}
