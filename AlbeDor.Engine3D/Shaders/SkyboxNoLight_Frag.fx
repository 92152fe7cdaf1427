#include "Common.fxh"

struct PSInput
{
    float4 Position : SV_POSITION;
    float4 Color : COLOR;
    float2 TexCoord : TEXCOORD0;
};

float4 PS(PSInput input) : SV_TARGET
{
    // A plain-colour skybox comes with alpha 0; a textured one with white.
    float4 color = input.Color.a > 0 ? DiffuseTexture.Sample(DiffuseSampler, input.TexCoord) * input.Color : float4(input.Color.rgb, 1);
    return float4(color.rgb, 1);
}
