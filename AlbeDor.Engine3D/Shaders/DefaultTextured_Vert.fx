#include "Common.fxh"

struct VSInput
{
    float4 Position : POSITION;
    float4 Normal : NORMAL;
    float4 World0 : WORLD0;
    float4 World1 : WORLD1;
    float4 World2 : WORLD2;
    float4 World3 : WORLD3;
};

struct PSInput
{
    float4 Position : SV_POSITION;
    float3 Normal : NORMAL;
};

PSInput VS(VSInput input)
{
    PSInput output;
    float4x4 world = InstanceWorld(input.World0, input.World1, input.World2, input.World3);
    output.Position = mul(mul(float4(input.Position.xyz, 1), world), ViewProj);
    output.Normal = mul(input.Normal.xyz, (float3x3)world);
    return output;
}
