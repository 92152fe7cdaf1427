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
    float2 TexCoord : TEXCOORD0;
};

PSInput VS(VSInput input)
{
    PSInput output;
    float4 position = mul(float4(input.Position.xyz, 1), InstanceWorld(input.World0, input.World1, input.World2, input.World3));
    output.Position = float4(position.xy, 0, 1);
    output.TexCoord = ScreenUV(position.xy);
    return output;
}
