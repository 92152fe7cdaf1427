/*
 * Pairs an enum label with the integer the shader receives.
 */
namespace AlbeDor.ShaderEditor.ViewModels.LCShaders;

public record EnumValueItem(string Name, int Value);
