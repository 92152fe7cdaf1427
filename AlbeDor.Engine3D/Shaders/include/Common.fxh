// Shared declarations of the engine's shader programs: the constant buffer (ShaderData, same
// field order) and the per-instance world matrix (ShaderInstanceData.Transform). Matrices are
// uploaded transposed, so mul(row vector, matrix) applies them as the engine builds them.

cbuffer ShaderData : register(b0)
{
    float4x4 ViewProj;
    float4x4 Proj;
    float4x4 View;

    float4 CameraPos;

    float4 GlobalAmbientColor;
    float4 ModelAmbient;
    float4 ModelDiffuse;
    float4 ModelSpecular;

    float4 LightDirection;
    float4 DirectionalLightColor;
    float4 ModelKeyColor;

    float4 Parameters0;
    float4 Parameters1;
    float4 Parameters2;
    float4 Parameters3;
    float4 Parameters4;
};

Texture2D DiffuseTexture : register(t0);
Texture2D PassTexture : register(t7);
Texture2D BackBufferTexture : register(t8);

SamplerState DiffuseSampler : register(s0);
SamplerState PassSampler : register(s7);
SamplerState BackBufferSampler : register(s8);

float4x4 InstanceWorld(float4 w0, float4 w1, float4 w2, float4 w3)
{
    return float4x4(w0, w1, w2, w3);
}

// Ambient plus one directional light on the normal.
float3 Lighting(float3 normal)
{
    float3 ambient = GlobalAmbientColor.rgb * ModelAmbient.rgb * 0.3f;
    float diffuse = saturate(dot(normalize(normal), -normalize(LightDirection.xyz)));
    return ambient + DirectionalLightColor.rgb * diffuse;
}

// Texture coordinates of a full-screen quad given in device coordinates.
float2 ScreenUV(float2 position)
{
    return position * float2(0.5f, -0.5f) + 0.5f;
}

// Averages taps texels of PassTexture on each side along step (one texel in x or y).
float4 Blur(float2 uv, float2 step, int taps)
{
    float width, height;
    PassTexture.GetDimensions(width, height);
    float2 texel = step / float2(width, height);
    float4 sum = 0;
    for (int i = -taps; i <= taps; i++)
    {
        sum += PassTexture.Sample(PassSampler, uv + texel * i);
    }
    return sum / (2 * taps + 1);
}
