#include "Common.fxh"

struct PSInput
{
    float4 Position : SV_POSITION;
    float2 TexCoord : TEXCOORD0;
};

float4 PS(PSInput input) : SV_TARGET
{
    return PassTexture.Sample(PassSampler, input.TexCoord);
}
