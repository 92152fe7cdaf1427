#include "Common.fxh"

struct PSInput
{
    float4 Position : SV_POSITION;
    float3 Normal : NORMAL;
};

float4 PS(PSInput input) : SV_TARGET
{
    return float4(ModelDiffuse.rgb * Lighting(input.Normal), ModelDiffuse.a);
}
