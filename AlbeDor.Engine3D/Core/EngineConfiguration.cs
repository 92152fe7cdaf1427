/*
 * EngineConfiguration is an immutable set of engine feature switches with four named presets. Each
 * preset builds it through the constructor with named arguments. Default is the only preset that
 * turns on voxels, viewport highlight, decorations and shadows. Import keeps picking and full
 * camera features but uses viewer-only light settings. Restricted and LuminaryWindow limit the
 * camera to the crystal-ball type. LuminaryWindow differs from Restricted only in enabling picking
 * and linear luminary emulation. A default-initialised struct has every flag false and a null
 * Name.
 */
namespace AlbeDor.Engine3D.Core
{
    public struct EngineConfiguration
    {
        public readonly string Name;
        public readonly bool UseVoxels;
        public readonly bool UsePicking;

        public readonly bool UseFullCameraFeatures;
        public readonly bool UseCrystalBallCameraTypeOnly;

        public readonly bool UseViewerOnlyEnvironmentLightSettings;
        public readonly bool UseDecorations;
        public readonly bool UseViewportsHighlight;
        public readonly bool UseShadows;
        public readonly bool EmulateLinearLuminaries;

        /// <summary>
        /// The parameter order differs from the field order: useViewerOnlyEnvironmentLightSettings
        /// comes before useFullCameraFeatures, and useViewportsHighlight before useDecorations.
        /// Positional callers must follow the parameters, which is why the presets pass every
        /// argument by name.
        /// </summary>
        public EngineConfiguration(string name, bool useVoxels, bool usePicking,
            bool useViewerOnlyEnvironmentLightSettings, bool useFullCameraFeatures, bool useViewportsHighlight,
            bool useDecorations, bool useCrystalBallCameraTypeOnly, bool useShadows, bool emulateLinearLuminaries)
        {
            Name = name;
            UseVoxels = useVoxels;
            UsePicking = usePicking;
            UseViewerOnlyEnvironmentLightSettings = useViewerOnlyEnvironmentLightSettings;
            UseFullCameraFeatures = useFullCameraFeatures;
            UseViewportsHighlight = useViewportsHighlight;
            UseDecorations = useDecorations;
            UseCrystalBallCameraTypeOnly = useCrystalBallCameraTypeOnly;
            UseShadows = useShadows;
            EmulateLinearLuminaries = emulateLinearLuminaries;
        }

        /// <summary>
        /// Full-featured preset; shadows, voxels, decorations and viewport highlight are on only
        /// here.
        /// </summary>
        public static EngineConfiguration Default()
        {
            return new EngineConfiguration(name: "default", useVoxels: true, usePicking: true,
                useViewerOnlyEnvironmentLightSettings: false, useFullCameraFeatures: true, useViewportsHighlight: true,
                useDecorations: true, useCrystalBallCameraTypeOnly: false, useShadows: true, emulateLinearLuminaries: false);
        }

        /// <summary>
        /// Like Default with voxels, highlight, decorations and shadows off, and environment light
        /// taken from viewer-only settings rather than shared project settings.
        /// </summary>
        public static EngineConfiguration Import()
        {
            return new EngineConfiguration(name: "import", useVoxels: false, usePicking: true,
                useViewerOnlyEnvironmentLightSettings: true, useFullCameraFeatures: true, useViewportsHighlight: false,
                useDecorations: false, useCrystalBallCameraTypeOnly: false, useShadows: false, emulateLinearLuminaries: false);
        }

        /// <summary>
        /// Picking is off only in this preset, and the camera is limited to the crystal-ball type.
        /// </summary>
        public static EngineConfiguration Restricted()
        {
            return new EngineConfiguration(name: "restricted", useVoxels: false, usePicking: false,
                useViewerOnlyEnvironmentLightSettings: true, useFullCameraFeatures: false, useViewportsHighlight: false,
                useDecorations: false, useCrystalBallCameraTypeOnly: true, useShadows: false, emulateLinearLuminaries: false);
        }

        /// <summary>
        /// Restricted with picking on, and the only preset with EmulateLinearLuminaries set to
        /// true.
        /// </summary>
        public static EngineConfiguration LuminaryWindow()
        {
            return new EngineConfiguration(name: "luminary", useVoxels: false, usePicking: true,
                useViewerOnlyEnvironmentLightSettings: true, useFullCameraFeatures: false, useViewportsHighlight: false,
                useDecorations: false, useCrystalBallCameraTypeOnly: true, useShadows: false, emulateLinearLuminaries: true);
        }
    }
}
