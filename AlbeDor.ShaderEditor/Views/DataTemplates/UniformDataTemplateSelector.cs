/*
 * Chooses the editor template for each uniform by its LCUniformType, looking it up by the type's
 * name in a dictionary filled from XAML.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using AlbeDor.ShaderEditor.ViewModels.LCShaders;
using AlbeDor.ShaderEffects.LCShaders;
using System.Collections.Generic;

namespace AlbeDor.ShaderEditor.Views.DataTemplates;

/// <summary>
/// <see href="https://docs.avaloniaui.net/zh-Hans/docs/basics/user-interface/data-templates-and-type-conversion"/>
/// </summary>
public class UniformDataTemplateSelector : IDataTemplate
{
    /// <summary>
    /// The Content attribute lets XAML child templates fill this dictionary. Their keys must be the
    /// enum names or "Common".
    /// </summary>
    [Avalonia.Metadata.Content]
    public Dictionary<string, IDataTemplate> Templates { get; } = new();

    public Control Build(object param)
    {
        if (param is LCUniformViewModel uniform)
        {
            // Types not listed fall back to "Common". The dictionary indexer throws if the chosen
            // key has no template.
            return Templates[uniform.UniformType switch
            {
                LCUniformType.Float => nameof(LCUniformType.Float),
                LCUniformType.Integer => nameof(LCUniformType.Integer),
                LCUniformType.Boolean => nameof(LCUniformType.Boolean),
                LCUniformType.Enum => nameof(LCUniformType.Enum),
                LCUniformType.Color => nameof(LCUniformType.Color),
                LCUniformType.Point => nameof(LCUniformType.Point),
                _ => "Common",
            }].Build(param);
        }
        return null;
    }

    /// <summary>
    /// Only uniform view models are claimed, so Build's null return is reached only when it is
    /// called directly with other data.
    /// </summary>
    public bool Match(object data)
    {
        return data is LCUniformViewModel;
    }
}
