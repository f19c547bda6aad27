// 书本文字面片：按噪声随 _Reveal 溶解出现，_AlphaCutoff 以下透明；溶解前沿与悬停时的图案边缘发光。
Shader "Desk/BookDissolve"
{
    Properties
    {
        _MainTex ("Texture", 2D) = "white" {}
        _Tint ("Tint", Color) = (1, 1, 1, 1)
        _OutlineColor ("Outline Color", Color) = (1, 0.78, 0.35, 1)
        _OutlinePixels ("Outline Pixels", Float) = 2
        _AlphaCutoff ("Alpha Cutoff", Range(0, 1)) = 0.16
        _Reveal ("Reveal", Range(0, 1)) = 0
        _Hover ("Hover", Range(0, 1)) = 0
    }
    SubShader
    {
        Tags { "RenderPipeline" = "UniversalPipeline" "RenderType" = "Transparent" "Queue" = "Transparent" }
        Pass
        {
            Blend SrcAlpha OneMinusSrcAlpha
            ZWrite Off
            Cull Off
            HLSLPROGRAM
            #pragma vertex vert
            #pragma fragment frag
            #include "Packages/com.unity.render-pipelines.universal/ShaderLibrary/Core.hlsl"

            TEXTURE2D(_MainTex); SAMPLER(sampler_MainTex);
            CBUFFER_START(UnityPerMaterial)
                float4 _MainTex_ST; float4 _MainTex_TexelSize; half4 _Tint; half4 _OutlineColor;
                float _OutlinePixels; float _AlphaCutoff; float _Reveal; float _Hover;
            CBUFFER_END

            struct Attributes { float4 positionOS : POSITION; float2 uv : TEXCOORD0; };
            struct Varyings { float4 positionCS : SV_POSITION; float2 uv : TEXCOORD0; };

            Varyings vert(Attributes input)
            {
                Varyings output;
                output.positionCS = TransformObjectToHClip(input.positionOS.xyz);
                output.uv = TRANSFORM_TEX(input.uv, _MainTex);
                return output;
            }

            float Hash(float2 p) { return frac(sin(dot(p, float2(127.1, 311.7))) * 43758.5453); }

            // Smooth value noise in 0..1, so the pages dissolve in soft patches.
            float Noise(float2 p)
            {
                float2 i = floor(p), f = frac(p);
                f = f * f * (3 - 2 * f);
                return lerp(lerp(Hash(i), Hash(i + float2(1, 0)), f.x), lerp(Hash(i + float2(0, 1)), Hash(i + 1), f.x), f.y);
            }

            half Alpha(float2 uv) { return SAMPLE_TEXTURE2D(_MainTex, sampler_MainTex, uv).a * _Tint.a; }

            half4 frag(Varyings input) : SV_Target
            {
                half4 color = SAMPLE_TEXTURE2D(_MainTex, sampler_MainTex, input.uv) * _Tint;
                float front = _Reveal * 1.08 - Noise(input.uv * 18);
                clip(min(color.a - _AlphaCutoff, front));
                // Opaque texels beside the clear part glow on hover; the dissolve front glows while it moves.
                float2 d = _MainTex_TexelSize.xy * _OutlinePixels;
                half neighbour = min(min(Alpha(input.uv + float2(d.x, 0)), Alpha(input.uv - float2(d.x, 0))),
                    min(Alpha(input.uv + float2(0, d.y)), Alpha(input.uv - float2(0, d.y))));
                half rim = (neighbour < _AlphaCutoff) * _Hover;
                half burn = saturate(1 - front / 0.08) * (_Reveal < 0.999);
                color.rgb = lerp(color.rgb, _OutlineColor.rgb, saturate(max(rim, burn) * _OutlineColor.a));
                return color;
            }
            ENDHLSL
        }
    }
}
