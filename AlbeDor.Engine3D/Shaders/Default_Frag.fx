#include "Common.fxh"

struct PSInput
{
    float4 Position : SV_POSITION;
};

float4 PS(PSInput input) : SV_TARGET
{
    return ModelDiffuse;
}
