#include "Common.fxh"

struct PSInput
{
    float4 Position : SV_POSITION;
    float4 Color : COLOR;
    float3 Normal : NORMAL;
    float2 TexCoord : TEXCOORD0;
};

float4 PS(PSInput input) : SV_TARGET
{
    // Brightness from blue (dark) through green to red (bright).
    float level = saturate(dot(input.Color.rgb * Lighting(input.Normal), float3(0.299f, 0.587f, 0.114f)));
    return float4(saturate(2 * level - 1), 1 - abs(2 * level - 1), saturate(1 - 2 * level), 1);
}
