sampler TextureSampler : register(s0);

float4 playerPrimary;
float4 playerSecondary;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
    float4 tex = tex2D(TextureSampler, texCoord);
    float4 tint = tex.r * playerPrimary + tex.g * playerSecondary;
    tint.a = tex.a;
    return tint * color;
}

technique PlayerColor
{
    pass Pass1
    {
        PixelShader = compile ps_2_0 PixelShaderFunction();
    }
}
