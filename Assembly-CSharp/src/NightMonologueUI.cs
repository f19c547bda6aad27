/*
 * Shows monologue captions with optional voice clips on a bottom panel, only while the active
 * scene is named Scene_Night. PlaySequence, which Show wraps for a single message, stops any
 * running sequence and starts PlayLines. For each line PlayLines sets text and audio, fades the
 * panel in through Fade, holds for the line's time, fades out and stops the voice. Awake builds
 * the canvas, panel and text once for the single instance; StopSequence cancels playback and hides
 * the panel at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 夜晚心里独白的字幕与配音显示，仅在夜晚场景中播放。
/// </summary>
public sealed class NightMonologueUI:MonoBehaviour{
    static NightMonologueUI instance;CanvasGroup group;Text caption;Coroutine playback;AudioSource voice;

    public static void Prepare(){
        if(instance==null)instance=new GameObject("夜晚心里独白").AddComponent<NightMonologueUI>();
    }

    public static void Show(string message,float visibleSeconds,float fadeInSeconds,float fadeOutSeconds){
        // An empty array makes the message the fallback line.
        PlaySequence(new NightMonologueLine[0],message,visibleSeconds,fadeInSeconds,fadeOutSeconds);
    }

    public static void PlaySequence(NightMonologueLine[] lines,string fallback,float fallbackSeconds,float fadeInSeconds,float fadeOutSeconds){
        // Outside Scene_Night nothing is created, stopped or shown.
        if(SceneManager.GetActiveScene().name!="Scene_Night")return;
        // Starting a sequence always cancels the current one first.
        Prepare();StopSequence();
        if(lines==null||lines.Length==0){
            // With no lines and a blank fallback, the earlier sequence is stopped and nothing new
            // plays.
            if(string.IsNullOrWhiteSpace(fallback))return;
            lines=new[]{new NightMonologueLine{text=fallback,visibleSeconds=fallbackSeconds}};
        }
        // Fade times are floored at 0.01 s, keeping Fade's division nonzero.
        instance.playback=instance.StartCoroutine(instance.PlayLines(lines,Mathf.Max(.01f,fadeInSeconds),Mathf.Max(.01f,fadeOutSeconds)));
    }

    public static void StopSequence(){
        if(instance==null)return;
        if(instance.playback!=null)instance.StopCoroutine(instance.playback);
        instance.playback=null;
        if(instance.voice!=null)instance.voice.Stop();
        if(instance.group!=null)instance.group.alpha=0f;
        if(instance.caption!=null)instance.caption.text=string.Empty;
    }

    void Awake(){
        if(instance!=null&&instance!=this){Destroy(gameObject);return;}
        instance=this;
        voice=gameObject.AddComponent<AudioSource>();
        voice.playOnAwake=false;
        // spatialBlend 0 plays the voice as 2D sound.
        voice.spatialBlend=0f;

        GameObject canvasObject=new GameObject("独白画布",typeof(RectTransform),typeof(Canvas),typeof(CanvasScaler));
        canvasObject.transform.SetParent(transform,false);
        Canvas canvas=canvasObject.GetComponent<Canvas>();
        canvas.renderMode=RenderMode.ScreenSpaceOverlay;
        canvas.sortingOrder=400;
        CanvasScaler scaler=canvasObject.GetComponent<CanvasScaler>();
        scaler.uiScaleMode=CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution=new Vector2(1920,1080);
        // Layout scales against 1920x1080, weighting width and height equally.
        scaler.matchWidthOrHeight=.5f;

        GameObject panel=new GameObject("独白底板",typeof(RectTransform),typeof(Image),typeof(CanvasGroup));
        panel.transform.SetParent(canvasObject.transform,false);
        RectTransform panelRect=panel.GetComponent<RectTransform>();
        panelRect.anchorMin=panelRect.anchorMax=new Vector2(.5f,0f);
        panelRect.pivot=new Vector2(.5f,0f);
        // The 1380x170 panel sits bottom-centre, 95 units above the screen edge.
        panelRect.anchoredPosition=new Vector2(0f,95f);
        panelRect.sizeDelta=new Vector2(1380f,170f);
        Image panelImage=panel.GetComponent<Image>();
        panelImage.color=new Color(.025f,.020f,.018f,.72f);
        panelImage.raycastTarget=false;
        group=panel.GetComponent<CanvasGroup>();
        // The panel starts invisible and never takes input.
        group.alpha=0f;group.interactable=false;group.blocksRaycasts=false;

        GameObject textObject=new GameObject("心里独白文字",typeof(RectTransform),typeof(Text),typeof(Shadow));
        textObject.transform.SetParent(panel.transform,false);
        RectTransform textRect=textObject.GetComponent<RectTransform>();
        textRect.anchorMin=Vector2.zero;textRect.anchorMax=Vector2.one;
        textRect.offsetMin=new Vector2(45f,20f);textRect.offsetMax=new Vector2(-45f,-20f);
        caption=textObject.GetComponent<Text>();
        caption.font=Font.CreateDynamicFontFromOSFont(new[]{"Microsoft YaHei","SimHei","Arial"},40);
        // Built-in Arial is used if no listed OS font loads.
        if(caption.font==null)caption.font=Resources.GetBuiltinResource<Font>("Arial.ttf");
        caption.fontSize=40;
        caption.color=new Color(1f,.94f,.84f);
        caption.alignment=TextAnchor.MiddleCenter;
        caption.horizontalOverflow=HorizontalWrapMode.Wrap;
        // Text wraps inside the 45/20 margins and is cut off vertically.
        caption.verticalOverflow=VerticalWrapMode.Truncate;
        caption.raycastTarget=false;
        Shadow shadow=textObject.GetComponent<Shadow>();
        shadow.effectColor=new Color(0f,0f,0f,.8f);
        shadow.effectDistance=new Vector2(2f,-2f);
    }

    IEnumerator PlayLines(NightMonologueLine[] lines,float fadeIn,float fadeOut){
        foreach(NightMonologueLine line in lines){
            // Null entries are skipped.
            if(line==null)continue;
            caption.text=line.text??string.Empty;
            voice.Stop();voice.clip=line.audio;voice.volume=line.audioVolume;
            if(line.audio!=null)voice.Play();
            yield return Fade(0f,1f,fadeIn);
            // Uses scaled time, so the hold stands still while timeScale is 0; a negative
            // visibleSeconds counts as zero.
            for(float elapsed=0f;elapsed<Mathf.Max(0f,line.visibleSeconds);elapsed+=Time.deltaTime)yield return null;
            yield return Fade(1f,0f,fadeOut);
            voice.Stop();
        }
        caption.text=string.Empty;
        // Cleared so a later StopSequence has no finished coroutine to stop.
        playback=null;
    }

    IEnumerator Fade(float from,float to,float seconds){
        for(float elapsed=0f;elapsed<seconds;elapsed+=Time.deltaTime){
            // Smoothstep easing: t = 0.25 gives e = 0.15625.
            float t=Mathf.Clamp01(elapsed/seconds),e=t*t*(3f-2f*t);
            group.alpha=Mathf.Lerp(from,to,e);
            yield return null;
        }
        // The loop exits before reaching the end value, so it is set exactly here.
        group.alpha=to;
    }

    void OnDestroy(){if(instance==this)instance=null;}
}
