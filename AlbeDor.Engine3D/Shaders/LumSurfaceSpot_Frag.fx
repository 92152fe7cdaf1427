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
    return input.Color * ModelKeyColor;
}
