using System.Collections.Concurrent;
using System.Text.Json.Serialization;

namespace Talneto.LocalizationService.Core.Localization;

[JsonSerializable(typeof(string))]
[JsonSerializable(typeof(ConcurrentDictionary<string, string>))]
public partial class LocalizerJsonContext : JsonSerializerContext;
