#include "Common.fxh"

struct VSInput
{
    float4 Position : POSITION;
    float4 World0 : WORLD0;
    float4 World1 : WORLD1;
    float4 World2 : WORLD2;
    float4 World3 : WORLD3;
};

struct PSInput
{
    float4 Position : SV_POSITION;
};

PSInput VS(VSInput input)
{
    PSInput output;
    // Canvas items are given in device coordinates: only the instance transform applies.
    output.Position = mul(float4(input.Position.xyz, 1), InstanceWorld(input.World0, input.World1, input.World2, input.World3));
    return output;
}
