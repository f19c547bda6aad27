// 描边第二遍：顶点从 _OutlineCenterOS 向外推出 _OutlinePixels 个屏幕像素，只画在模板之外。
Shader "Desk/OutlineEdge"
{
    Properties
    {
        _OutlineColor ("Outline Color", Color) = (1, 0.78, 0.35, 1)
        _OutlinePixels ("Outline Pixels", Float) = 2
    }
    SubShader
    {
        Tags { "RenderPipeline" = "UniversalPipeline" "RenderType" = "Transparent" "Queue" = "Transparent-9" }
        Pass
        {
            Blend SrcAlpha OneMinusSrcAlpha
            ZWrite Off
            Cull Off
            Stencil { Ref 1 Comp NotEqual }
            HLSLPROGRAM
            #pragma vertex vert
            #pragma fragment frag
            #include "Packages/com.unity.render-pipelines.universal/ShaderLibrary/Core.hlsl"

            CBUFFER_START(UnityPerMaterial)
                half4 _OutlineColor; float _OutlinePixels;
            CBUFFER_END
            // Set per renderer through a property block: the mesh bounds centre in object space.
            float4 _OutlineCenterOS;

            float4 vert(float4 positionOS : POSITION) : SV_POSITION
            {
                float4 center = TransformObjectToHClip(_OutlineCenterOS.xyz);
                float4 position = TransformObjectToHClip(positionOS.xyz);
                // Away from the centre in pixels; one pixel is 2 / screen size in clip space per unit w.
                float2 away = (position.xy / position.w - center.xy / center.w) * _ScreenParams.xy;
                away = away / max(length(away), 1e-5);
                position.xy += away * _OutlinePixels * 2 / _ScreenParams.xy * position.w;
                return position;
            }

            half4 frag() : SV_Target { return _OutlineColor; }
            ENDHLSL
        }
    }
}
