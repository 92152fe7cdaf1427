/*
 * Turns a light settings object into renderer state: light levels mapped onto a log scale, a light
 * direction vector built from a compass side and a vertical angle, and, except in viewer-only
 * mode, a skybox texture and rotation. The constructor picks the settings source. In viewer-only
 * mode it uses the object passed in. Otherwise it reuses the shared LightSettings registered with
 * the settings service, or registers a new one, and creates a skybox registered with the VCL
 * manager. Apply runs intensities, then direction, then skybox, then the update callback. It runs
 * once at construction and again on every SettingChanged.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.Engine3D.Core.Settings;
using AlbeDor.Engine3D.Renderer.Renderers.DirectX;
using AlbeDor.Engine3D.VCL.VisualComponentsManagement;
using AlbeDor.Engine3D.VCL.Decorations;
using AlbeDor.Mathematics;
using System;
using System.IO;
using System.Numerics;

namespace AlbeDor.Engine3D.Core
{
    /// <summary>
    /// Pushes ambient and directional light levels, light direction and skybox orientation to the
    /// renderer, and reapplies them whenever the settings raise SettingChanged, until disposed.
    /// </summary>
    public class EnvironmentLighting : IDisposable
    {
        private readonly DxRenderer _renderer;
        private readonly bool _viewerOnly;
        private readonly Action _updateAction;
        private readonly ISettingsService _settingsService;
        private readonly BaseLightSettings _settings;
        /// <summary>
        /// The path last given to the skybox, kept so that a texture is reloaded only when the
        /// computed path really changes.
        /// </summary>
        private string _skyboxResource;
        /// <summary>
        /// Null in viewer-only mode, so every use of it must stay behind the !_viewerOnly check in
        /// Apply.
        /// </summary>
        private readonly Skybox _skybox;

        public EnvironmentLighting(DxRenderer renderer, VclManager vclManager, ISettingsService settingsService,
            bool viewerOnly, BaseLightSettings viewerOnlyEnvironmentLightSettings, Action updateAction)
        {
            _renderer = renderer;
            _viewerOnly = viewerOnly;
            _updateAction = updateAction;
            _settingsService = settingsService;
            if (viewerOnly)
            {
                _settings = viewerOnlyEnvironmentLightSettings;
            }
            else
            {
                // An object already registered under LightSettings is cast to
                // EnvironmentLightSettings, so registering another type under that key makes this
                // cast throw.
                if (settingsService.IsRegister(SettingsType.LightSettings))
                {
                    _settings =
                        (EnvironmentLightSettings)settingsService.GetSettings(SettingsType
                            .LightSettings);
                }
                else
                {
                    _settings = new EnvironmentLightSettings();
                    settingsService.Register(SettingsType.LightSettings,
                        _settings, "EnvironmentLightSettings");
                }
                // GetSkyboxPath reads _settings, so _settings must be assigned before this call.
                _skyboxResource = GetSkyboxPath();
                _skybox = new Skybox(_skyboxResource) { Visible = true };
                vclManager.RegisterComponents(_skybox);
            }
            // Subscribed before the first Apply so later changes reach the renderer; Dispose
            // removes the handler, since the shared settings object outlives this instance.
            _settings.SettingChanged += EnvironmentLightSettings_Changed;
            Apply();
        }

        /// <summary>
        /// The renderer gets intensities and direction before the skybox; the caller's update
        /// action runs last, after every value is set.
        /// </summary>
        private void Apply()
        {
            SetIlluminationModelEnvironmentLightParameters(_settings);
            SetEnvironmentLightDirection(_settings);
            if (!_viewerOnly) SetupSkybox(_settings);
            _updateAction();
        }

        /// <summary>
        /// Any single setting change reapplies everything, including the skybox check and the
        /// update callback.
        /// </summary>
        private void EnvironmentLightSettings_Changed(object? sender, EventArgs e)
        {
            Apply();
        }

        /// <summary>
        /// Detaching the handler is all Dispose does; later setting changes no longer reach the
        /// renderer.
        /// </summary>
        public void Dispose()
        {
            _settings.SettingChanged -= EnvironmentLightSettings_Changed;
        }

        /// <summary>
        /// Lux values are mapped as log10((lx + 0.001) * 1000) + 1 and divided by the same mapping
        /// of the 112000 lx reference. For example, 0 lx gives 1 / 9.05 ≈ 0.11, and 112000 lx gives
        /// 1.0. LumCoeff is 0.001 / (total / 100 + 1), capped at 0.0005. A total of 100 lx or less
        /// therefore gives 0.0005, and 900 lx gives 0.0001.
        /// </summary>
        private NormalizedLights CalcADLights(float ambientLx, float celestialLx)
        {
            float totalLx = ambientLx + celestialLx;
            float sunLx = 112000;
            float a = (float)Math.Log10((ambientLx + 0.001f) * 1000) + 1;
            float d = (float)Math.Log10((celestialLx + 0.001f) * 1000) + 1f;
            float s = (float)Math.Log10((sunLx + 0.001f) * 1000) + 1f;
            NormalizedLights normalizedLights;
            normalizedLights.Ambient = a / s;
            normalizedLights.Directional = d / s;
            normalizedLights.LumCoeff = 0.001f / (totalLx / 100f + 1f);
            if (normalizedLights.LumCoeff>0.0005f)
            {
                normalizedLights.LumCoeff = 0.0005f;
            }
            return normalizedLights;
        }
        private void SetEnvironmentLightDirection(BaseLightSettings environmentLightSettings)
        {
            // The WorldSides value's number is used directly as yaw in degrees. Adding 90 to the
            // vertical angle makes angle 0 a horizontal direction, because pitching UnitY by 90°
            // lays it along +Z.
            float yawDegree = (int)(WorldSides)environmentLightSettings.LightDirection.Value;
            float pitchDegree = (int)environmentLightSettings.VerticalAngle + 90;
            Vector3 direction = GetDirection(LCMath.ToRadians(yawDegree), LCMath.ToRadians(pitchDegree));
            _renderer.SetLightDirection(direction);
        }
        private void SetIlluminationModelEnvironmentLightParameters(BaseLightSettings environmentLightSettings)
        {
            // The integer value of TotalIntensity is divided by its Maximum, so 50 of 100 gives
            // 0.5.
            float totalIntensity = (float)(int)environmentLightSettings.TotalIntensity / environmentLightSettings.TotalIntensity.Maximum;
            float globalAmbientIntensity = (float)environmentLightSettings.GlobalAmbientIntensity;
            float directionalLightIntensity = (float)environmentLightSettings.DirectionalLightIntensity;
            // Ambient and directional settings are treated as lux and normalised together, because
            // LumCoeff depends on their sum.
            NormalizedLights normalizedLights = CalcADLights(globalAmbientIntensity, directionalLightIntensity);
            _renderer.SetTotalIntensity(totalIntensity);
            _renderer.SetGlobalAmbientIntensity(normalizedLights.Ambient);
            _renderer.SetDirectionalLightIntensity(normalizedLights.Directional);
            _renderer.SetLumsIntensity(normalizedLights.LumCoeff);
            _renderer.SetGlobalAmbientColor(environmentLightSettings.GlobalAmbientColor);
            _renderer.SetDirectionalLightColor(environmentLightSettings.DirectionalLightColor);
        }

        private void SetupSkybox(BaseLightSettings environmentLightSettings)
        {
            // The path is recomputed on every Apply because either SkyboxLocation or
            // SkyboxResource may have changed. A path that differs only in letter case does not
            // reload the texture.
            string skyboxResource = GetSkyboxPath();
            if (!skyboxResource.Equals(_skyboxResource, StringComparison.InvariantCultureIgnoreCase))
            {
                _skyboxResource = skyboxResource;
                _skybox.UpdateTexture(_skyboxResource);
            }
            // The skybox is turned half a turn from the light yaw, so a side of 90 gives 270°.
            float yawDegree = (int)(WorldSides)environmentLightSettings.LightDirection.Value + 180;
            _skybox.UpdateOrientation(yawDegree.ToRadians());
        }

        /// <summary>
        /// Returns an empty array when the file is missing, instead of letting ReadAllBytes throw.
        /// </summary>
        private byte[] GetSkyboxTexture()
        {
            if (!File.Exists(_skyboxResource))
            {
                return [];
            }
            return File.ReadAllBytes(_skyboxResource);
        }

        /// <summary>
        /// The base folder is the application folder when SkyboxLocation is AppDirectory, and
        /// otherwise the Skyboxes folder under the project settings path. If SkyboxResource is a
        /// rooted path, Path.Combine returns it unchanged.
        /// </summary>
        private string GetSkyboxPath()
        {
            return Path.Combine(
                (SkyboxLocation)_settings.SkyboxLocation.Value == SkyboxLocation.AppDirectory 
                    ? AppDomain.CurrentDomain.BaseDirectory
                    : Path.Combine(_settingsService.ProjectSettingsPath,"Skyboxes")
                , _settings.SkyboxResource.Value);
        }

        /// <summary>
        /// System.Numerics applies pitch about X and then yaw about Y. For example, yaw 0 and pitch
        /// 90° turn UnitY into (0, 0, 1), and yaw 90° then turns that into (1, 0, 0).
        /// </summary>
        private static Vector3 GetDirection(float yaw, float pitch)
        {
            var up = Vector3.UnitY;
            var q = Quaternion.CreateFromYawPitchRoll(yaw, pitch, 0);
            return Vector3.Transform(up, q);
        }
    }
}
