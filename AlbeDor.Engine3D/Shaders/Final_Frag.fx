#include "Common.fxh"

struct PSInput
{
    float4 Position : SV_POSITION;
    float2 TexCoord : TEXCOORD0;
};

float4 PS(PSInput input) : SV_TARGET
{
    // The scene from the back buffer with the blurred glow added on top.
    return BackBufferTexture.Sample(BackBufferSampler, input.TexCoord) + PassTexture.Sample(PassSampler, input.TexCoord);
}
