#pragma warning disable CS0618, CS0612 // Ignore warnings about obsolete properties and members

namespace Talneto.ControlX.Entities.ImportProjects
{
    /// <summary>
    /// Source generation context for ControlXEntitiesSerializerContext.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Text.Json.SourceGeneration", "10.0.13.2411")]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Talneto.ControlX.Entities.ImportProjects.AlbeDorProject))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Talneto.ControlX.Entities.ImportProjects.AlbeDorProjectInfo))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Talneto.ControlX.Entities.Scenarios.Scenario))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::Talneto.ControlX.Entities.Devices.ArtNetDevice))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>))]
    [global::System.Text.Json.Serialization.JsonSerializable(typeof(global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>))]
    public partial class ControlXEntitiesSerializerContext : global::System.Text.Json.Serialization.JsonSerializerContext, global::System.Text.Json.Serialization.Metadata.IJsonTypeInfoResolver
    {
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> _Boolean;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<byte> _Byte;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<float> _Single;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes> _ColorCodes;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes[]> _ColorCodesArray;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor> _CompositeColor;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor[]> _CompositeColorArray;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColorList> _CompositeColorList;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Devices.ArtNetDevice> _ArtNetDevice;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.ImportProjects.BufferAviEffect> _BufferAviEffect;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.ImportProjects.AlbeDorCompanyInfo> _AlbeDorCompanyInfo;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.ImportProjects.AlbeDorProject> _AlbeDorProject;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.ImportProjects.AlbeDorProjectInfo> _AlbeDorProjectInfo;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Lamps.Lamp> _Lamp;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Rasters.CxPoint> _CxPoint;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Rasters.Raster> _Raster;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.AviEffect> _AviEffect;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.Enums.FillStyles> _FillStyles;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.Enums.InOutDirection> _InOutDirection;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.Enums.Rotation> _Rotation;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.Fill> _Fill;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.FlameEffect> _FlameEffect;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.FlashEffect> _FlashEffect;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.GradientEffect> _GradientEffect;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.StarsEffect> _StarsEffect;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.StaticColor> _StaticColor;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.TextureEffect> _TextureEffect;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Effects.TransitionEffect> _TransitionEffect;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.MixingType> _MixingType;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Scenario> _Scenario;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem> _ScenarioItem;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.ScenarioTask> _ScenarioTask;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Track> _Track;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Transition> _Transition;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.TransitionType> _TransitionType;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Scenarios.Unit> _Unit;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Universes.Universe> _Universe;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.Universes.Universe[]> _UniverseArray;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<int, global::Talneto.ControlX.Entities.Scenarios.MixingType>> _DictionaryInt32MixingType;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.Dictionary<int, global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>>> _DictionaryInt32ListCxPoint;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>> _IReadOnlyListCompositeColor;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.IReadOnlyList<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>> _IReadOnlyListArtNetDevice;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>> _ListCompositeColor;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Devices.ArtNetDevice>> _ListArtNetDevice;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Lamps.Lamp>> _ListLamp;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.CxPoint>> _ListCxPoint;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Rasters.Raster>> _ListRaster;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Scenarios.ScenarioItem>> _ListScenarioItem;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Scenarios.Transition>> _ListTransition;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Collections.Generic.List<global::Talneto.ControlX.Entities.Universes.Universe>> _ListUniverse;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.DateTime> _DateTime;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Guid> _Guid;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::System.Nullable<global::System.Guid>> _NullableGuid;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<int> _Int32;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<long> _Int64;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<short> _Int16;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<string> _String;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<uint> _UInt32;
        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<uint[]> _UInt32Array;

        private const global::System.Reflection.BindingFlags InstanceMemberBindingFlags = global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic;

        /// <summary>
        /// The associated <see cref="global::System.Text.Json.Serialization.Metadata.JsonTypeInfo" /> for <see cref="global::System.Boolean" />.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> Boolean
        {
            get => _Boolean ?? (_Boolean = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool>)Options.GetTypeInfo(typeof(bool)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> Create_Boolean(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<bool>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<bool> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<bool>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.BooleanConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }


        /// <summary>
        /// The associated <see cref="global::System.Text.Json.Serialization.Metadata.JsonTypeInfo" /> for <see cref="global::System.Byte" />.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<byte> Byte
        {
            get => _Byte ?? (_Byte = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<byte>)Options.GetTypeInfo(typeof(byte)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<byte> Create_Byte(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<byte>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<byte> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<byte>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.ByteConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }


        /// <summary>
        /// The associated <see cref="global::System.Text.Json.Serialization.Metadata.JsonTypeInfo" /> for <see cref="global::System.Single" />.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<float> Single
        {
            get => _Single ?? (_Single = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<float>)Options.GetTypeInfo(typeof(float)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<float> Create_Single(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<float>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<float> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<float>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.SingleConverter);
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }


        /// <summary>
        /// The associated <see cref="global::System.Text.Json.Serialization.Metadata.JsonTypeInfo" /> for <see cref="global::Talneto.ControlX.Entities.CompositeColors.ColorCodes" />.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes> ColorCodes
        {
            get => _ColorCodes ?? (_ColorCodes = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.CompositeColors.ColorCodes)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes> Create_ColorCodes(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes> jsonTypeInfo))
            {
                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateValueInfo<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes>(options, global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.GetEnumConverter<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes>(options));
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        /// <summary>
        /// The associated <see cref="global::System.Text.Json.Serialization.Metadata.JsonTypeInfo" /> for <see cref="global::Talneto.ControlX.Entities.CompositeColors.ColorCodes[]" />.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes[]> ColorCodesArray
        {
            get => _ColorCodesArray ?? (_ColorCodesArray = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes[]>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.CompositeColors.ColorCodes[])));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes[]> Create_ColorCodesArray(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes[]>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes[]> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes[]> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = ColorCodesArraySerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateArrayInfo<global::Talneto.ControlX.Entities.CompositeColors.ColorCodes>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void ColorCodesArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Talneto.ControlX.Entities.CompositeColors.ColorCodes[] value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartArray();
            for (int i = 0; i < value.Length; i++)
            {
                global::System.Text.Json.JsonSerializer.Serialize(writer, value[i], ColorCodes);
            }
            writer.WriteEndArray();
        }
        /// <summary>
        /// The associated <see cref="global::System.Text.Json.Serialization.Metadata.JsonTypeInfo" /> for <see cref="global::Talneto.ControlX.Entities.CompositeColors.CompositeColor" />.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor> CompositeColor
        {
            get => _CompositeColor ?? (_CompositeColor = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor)));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor> Create_CompositeColor(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonObjectInfoValues<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor> objectInfo = new()
                {
                    ObjectCreator = () => default(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor),
                    ObjectWithParameterizedConstructorCreator = null,
                    PropertyMetadataInitializer = _ => CompositeColorPropInit(options),
                    ConstructorParameterMetadataInitializer = null,
                    ConstructorAttributeProviderFactory = () => typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor).GetConstructor(InstanceMemberBindingFlags, binder: null, global::System.Type.EmptyTypes, modifiers: null),
                    SerializeHandler = CompositeColorSerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateObjectInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }


        private static global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[] CompositeColorPropInit(global::System.Text.Json.JsonSerializerOptions options)
        {
            var properties = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfo[5];

            var info0 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<byte>()
            {
                IsProperty = false,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.CompositeColors.CompositeColor)obj).White,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>(obj).White = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "White",
                JsonPropertyName = null,
                AttributeProviderFactory = () => typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor).GetField("White", InstanceMemberBindingFlags)
            };
            properties[0] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<byte>(options, info0);
            var info1 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<byte>()
            {
                IsProperty = false,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.CompositeColors.CompositeColor)obj).Amber,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>(obj).Amber = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Amber",
                JsonPropertyName = null,
                AttributeProviderFactory = () => typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor).GetField("Amber", InstanceMemberBindingFlags)
            };
            properties[1] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<byte>(options, info1);
            var info2 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<byte>()
            {
                IsProperty = false,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.CompositeColors.CompositeColor)obj).Blue,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>(obj).Blue = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Blue",
                JsonPropertyName = null,
                AttributeProviderFactory = () => typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor).GetField("Blue", InstanceMemberBindingFlags)
            };
            properties[2] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<byte>(options, info2);
            var info3 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<byte>()
            {
                IsProperty = false,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.CompositeColors.CompositeColor)obj).Green,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>(obj).Green = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Green",
                JsonPropertyName = null,
                AttributeProviderFactory = () => typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor).GetField("Green", InstanceMemberBindingFlags)
            };
            properties[3] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<byte>(options, info3);
            var info4 = new global::System.Text.Json.Serialization.Metadata.JsonPropertyInfoValues<byte>()
            {
                IsProperty = false,
                IsPublic = true,
                IsVirtual = false,
                DeclaringType = typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor),
                Converter = null,
                Getter = static obj => ((global::Talneto.ControlX.Entities.CompositeColors.CompositeColor)obj).Red,
                Setter = static (obj, value) => global::System.Runtime.CompilerServices.Unsafe.Unbox<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>(obj).Red = value,
                IgnoreCondition = null,
                HasJsonInclude = false,
                IsExtensionData = false,
                NumberHandling = null,
                PropertyName = "Red",
                JsonPropertyName = null,
                AttributeProviderFactory = () => typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor).GetField("Red", InstanceMemberBindingFlags)
            };
            properties[4] = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreatePropertyInfo<byte>(options, info4);

            return properties;
        }

        private void CompositeColorSerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Talneto.ControlX.Entities.CompositeColors.CompositeColor value)
        {
            writer.WriteStartObject();
            writer.WriteEndObject();
        }

        /// <summary>
        /// The associated <see cref="global::System.Text.Json.Serialization.Metadata.JsonTypeInfo" /> for <see cref="global::Talneto.ControlX.Entities.CompositeColors.CompositeColor[]" />.
        /// </summary>
        public global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor[]> CompositeColorArray
        {
            get => _CompositeColorArray ?? (_CompositeColorArray = (global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor[]>)Options.GetTypeInfo(typeof(global::Talneto.ControlX.Entities.CompositeColors.CompositeColor[])));
        }

        private global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor[]> Create_CompositeColorArray(global::System.Text.Json.JsonSerializerOptions options)
        {
            if (!TryGetTypeInfoForRuntimeCustomConverter<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor[]>(options, out global::System.Text.Json.Serialization.Metadata.JsonTypeInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor[]> jsonTypeInfo))
            {
                global::System.Text.Json.Serialization.Metadata.JsonCollectionInfoValues<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor[]> objectInfo = new()
                {
                    ObjectCreator = null,
                    SerializeHandler = CompositeColorArraySerializeHandler
                };

                jsonTypeInfo = global::System.Text.Json.Serialization.Metadata.JsonMetadataServices.CreateArrayInfo<global::Talneto.ControlX.Entities.CompositeColors.CompositeColor>(options, objectInfo);
                jsonTypeInfo.NumberHandling = null;
            }

            jsonTypeInfo.OriginatingResolver = this;
            return jsonTypeInfo;
        }

        private void CompositeColorArraySerializeHandler(global::System.Text.Json.Utf8JsonWriter writer, global::Talneto.ControlX.Entities.CompositeColors.CompositeColor[] value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteStartArray();
            for (int i = 0; i < value.Length; i++)
            {
                CompositeColorSerializeHandler(writer, value[i]);
            }
            writer.WriteEndArray();
        }
    }
}
#pragma warning restore CS0618, CS0612 // Restore warnings about obsolete properties and members
