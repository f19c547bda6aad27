/*
 * Plays a transition video on a top-sorted overlay canvas while the next scene loads in the
 * background with activation held back, then lets the scene activate and fades a black cover and a
 * darkened vignette away to reveal it. Prepare can be called early to start preparing the clip and
 * loading the scene; Begin does the same and runs the Transition coroutine. Transition waits for
 * preparation, first frame and video end, each under a real-time deadline, then releases
 * activation. OnSceneLoaded, hooked in Awake, blacks out the screen when the destination loads and
 * forces a global Volume's vignette to full black, saving the prior values for Transition to
 * restore. The single instance survives scene loads and destroys itself at the end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// 过场视频以 UI 层播放，同时异步预加载目标场景；场景激活后先显示黑场，
/// 再让黑场与暗角渐隐露出新场景。
/// </summary>
public sealed class DeskSceneTransition:MonoBehaviour{
    /// <summary>
    /// The single live instance, created lazily by Prepare or Begin and cleared in OnDestroy.
    /// </summary>
    static DeskSceneTransition instance;
    /// <summary>
    /// Enabled cameras of the scene being left, disabled while the video covers the screen and
    /// re-enabled in OnDestroy.
    /// </summary>
    readonly List<Camera> suspendedCameras=new List<Camera>();
    VideoPlayer player;Camera videoBackgroundCamera;RenderTexture target;RawImage videoImage;Image blackImage;AsyncOperation loading;
    /// <summary>
    /// transitioning makes a second Begin a no-op and gates OnSceneLoaded; destination is the name
    /// OnSceneLoaded matches against.
    /// </summary>
    ThreadPriority previousLoadingPriority;bool loadingPriorityChanged;bool videoEnded;bool videoFailed;bool transitioning;string destination;
    /// <summary>
    /// Vignette settings saved in OnSceneLoaded for the end of Transition; addedVignette marks an
    /// override this class added to the profile itself.
    /// </summary>
    Vignette vignette;float originalIntensity;bool originalOverride,originalActive;Color originalColor;bool originalColorOverride,addedVignette;

    public static bool IsTransitioning=>instance!=null&&instance.transitioning;

    /// <summary>
    /// Prepares the video and starts the scene load without starting the transition; the load stays
    /// unactivated until a later Begin runs Transition.
    /// </summary>
    public static void Prepare(VideoClip clip,string sceneName){
        if(instance==null)instance=new GameObject("过场视频与夜晚暗角").AddComponent<DeskSceneTransition>();
        instance.PrepareVideo(clip);
        instance.StartLoading(sceneName);
    }

    /// <summary>
    /// Uses a 0.30 second black fade.
    /// </summary>
    public static void Begin(VideoClip clip,string sceneName,float revealSeconds)=>Begin(clip,sceneName,revealSeconds,0.30f);

    public static void Begin(VideoClip clip,string sceneName,float revealSeconds,float blackFadeSeconds){
        if(instance==null)instance=new GameObject("过场视频与夜晚暗角").AddComponent<DeskSceneTransition>();
        // Calls during a running transition are ignored, including their clip and scene name.
        if(instance.transitioning)return;
        // destination is set before StartLoading so Transition's error names the scene even if no
        // load starts; if a load from Prepare is already pending, StartLoading keeps that load.
        instance.destination=sceneName;instance.transitioning=true;
        instance.PrepareVideo(clip);
        instance.StartLoading(sceneName);
        // Both durations are floored at 0.05 s, so the divisions in the reveal loop never divide
        // by zero.
        instance.StartCoroutine(instance.Transition(Mathf.Max(.05f,revealSeconds),Mathf.Max(.05f,blackFadeSeconds)));
    }

    void Awake(){
        // A duplicate destroys itself; the surviving instance persists through the scene switch it
        // drives.
        if(instance!=null&&instance!=this){Destroy(gameObject);return;}
        instance=this;DontDestroyOnLoad(gameObject);
        var canvas=new GameObject("无缝过场画布",typeof(RectTransform),typeof(Canvas));
        // sortingOrder 1000 keeps the video and black images above lower-ordered overlay canvases.
        canvas.transform.SetParent(transform,false);Canvas overlay=canvas.GetComponent<Canvas>();overlay.renderMode=RenderMode.ScreenSpaceOverlay;overlay.sortingOrder=1000;
        GameObject v=FullscreenChild("视频",canvas.transform);videoImage=v.AddComponent<RawImage>();videoImage.color=Color.white;videoImage.raycastTarget=false;videoImage.enabled=false;
        // Created after the video child, so as the later sibling the black image draws over the
        // video when both are enabled.
        GameObject b=FullscreenChild("夜晚黑场",canvas.transform);blackImage=b.AddComponent<Image>();blackImage.color=Color.black;blackImage.raycastTarget=false;blackImage.enabled=false;
        // With an empty culling mask and depth -1000 this camera only clears the screen to black,
        // a backdrop once the old scene's cameras are suspended.
        videoBackgroundCamera=gameObject.AddComponent<Camera>();videoBackgroundCamera.enabled=false;videoBackgroundCamera.clearFlags=CameraClearFlags.SolidColor;
        videoBackgroundCamera.backgroundColor=Color.black;videoBackgroundCamera.cullingMask=0;videoBackgroundCamera.depth=-1000;
        videoBackgroundCamera.targetDisplay=0;videoBackgroundCamera.allowHDR=false;videoBackgroundCamera.allowMSAA=false;

        player=gameObject.AddComponent<VideoPlayer>();player.playOnAwake=false;player.isLooping=false;player.waitForFirstFrame=true;player.skipOnDrop=true;
        player.source=VideoSource.VideoClip;player.renderMode=VideoRenderMode.RenderTexture;player.audioOutputMode=VideoAudioOutputMode.Direct;player.sendFrameReadyEvents=false;
        // These handlers set the videoEnded and videoFailed flags that Transition polls.
        player.loopPointReached+=OnVideoEnded;player.errorReceived+=OnVideoError;
        SceneManager.sceneLoaded+=OnSceneLoaded;
    }

    static GameObject FullscreenChild(string childName,Transform parent){
        var child=new GameObject(childName,typeof(RectTransform));child.transform.SetParent(parent,false);RectTransform rect=child.GetComponent<RectTransform>();
        rect.anchorMin=Vector2.zero;rect.anchorMax=Vector2.one;rect.offsetMin=Vector2.zero;rect.offsetMax=Vector2.zero;
        return child;
    }

    void PrepareVideo(VideoClip clip){
        // The same clip again keeps its existing preparation and texture.
        if(clip==null||player.clip==clip)return;
        player.Stop();
        if(target!=null){player.targetTexture=null;target.Release();Destroy(target);}
        // Each dimension is clamped on its own: a 3840x2160 clip renders into 1920x1080, a
        // 1280x720 clip keeps its size.
        int width=Mathf.Clamp((int)clip.width,16,1920),height=Mathf.Clamp((int)clip.height,16,1080);
        target=new RenderTexture(width,height,0,RenderTextureFormat.ARGB32){name="书桌过场视频画面"};target.Create();
        // Flags reset so a previous clip's end or error does not carry over.
        videoImage.texture=target;player.clip=clip;player.targetTexture=target;videoEnded=false;videoFailed=false;player.Prepare();
    }

    void StartLoading(string sceneName){
        // One load per instance; later calls keep the pending one.
        if(loading!=null)return;
        // A scene not in Build Settings leaves loading null, which makes Transition give up.
        if(!Application.CanStreamedLevelBeLoaded(sceneName)){Debug.LogError("书桌交互：Build Settings 中找不到场景 "+sceneName,this);return;}
        destination=sceneName;
        // The old priority is saved so RestoreLoadingPriority can put it back; the flag stops a
        // second restore.
        previousLoadingPriority=Application.backgroundLoadingPriority;
        Application.backgroundLoadingPriority=ThreadPriority.Low;loadingPriorityChanged=true;
        loading=SceneManager.LoadSceneAsync(sceneName);
        // With activation off the load pauses at progress 0.9 until Transition allows it.
        if(loading!=null){loading.allowSceneActivation=false;loading.priority=-1;}
    }

    System.Collections.IEnumerator Transition(float revealSeconds,float blackFadeSeconds){
        Cursor.visible=false;
        // Nothing to switch to, so the object destroys itself and OnDestroy restores state.
        if(loading==null){Debug.LogError("书桌交互：无法预加载场景 "+destination,this);Destroy(gameObject);yield break;}
        if(player.clip!=null){
            // Up to 12 real seconds for preparation; realtimeSinceStartup keeps deadlines
            // independent of timeScale.
            float deadline=Time.realtimeSinceStartup+12f;while(!player.isPrepared&&!videoFailed&&Time.realtimeSinceStartup<deadline)yield return null;
            if(player.isPrepared&&!videoFailed){
                // Then up to 4 s for the first frame; frame stays negative until one is shown.
                player.Play();deadline=Time.realtimeSinceStartup+4f;while(player.frame<0&&!videoFailed&&Time.realtimeSinceStartup<deadline)yield return null;
                // Old cameras are disabled only once a video frame exists to cover the screen.
                if(!videoFailed&&player.frame>=0){videoBackgroundCamera.enabled=true;videoImage.enabled=true;SuspendOldSceneCameras();}
            }
        }
        // No clip, a timeout, an error or no frame all lead to a plain black cover instead.
        if(!videoImage.enabled){
            blackImage.color=Color.black;blackImage.enabled=true;
            Debug.LogWarning("书桌交互：过场视频未能播放，改为黑场切换。",this);
        }
        if(videoImage.enabled){
            float videoDuration=player.clip!=null?(float)player.clip.length:0f;
            // The wait is capped at clip length plus 10 s, at least 10 s; a 6.5 s clip gives 16.5
            // s.
            float deadline=Time.realtimeSinceStartup+Mathf.Max(10f,videoDuration+10f);
            while(!videoEnded&&!videoFailed&&Time.realtimeSinceStartup<deadline)yield return null;
        }
        Application.backgroundLoadingPriority=ThreadPriority.Normal;
        while(loading.progress<0.9f)yield return null;loading.allowSceneActivation=true;while(!loading.isDone)yield return null;
        RestoreLoadingPriority();
        // Black is shown here if OnSceneLoaded did not, for example when the loaded name differs
        // from destination.
        if(!blackImage.enabled){blackImage.color=Color.black;blackImage.enabled=true;videoImage.enabled=false;videoBackgroundCamera.enabled=false;}
        player.Stop();
        yield return null; // 黑场先绘制一帧。

        // Runs for the longer duration: with reveal 2 s and black fade 0.3 s, black is gone at 0.3
        // s while the vignette eases until 2 s.
        float totalReveal=Mathf.Max(revealSeconds,blackFadeSeconds);
        for(float t=0f;t<totalReveal;t+=Time.unscaledDeltaTime){
            float reveal=Mathf.Clamp01(t/revealSeconds),blackFade=Mathf.Clamp01(t/blackFadeSeconds);
            blackImage.color=new Color(0f,0f,0f,1f-blackFade);
            if(vignette!=null)vignette.intensity.value=Mathf.Lerp(1f,originalIntensity,reveal);
            yield return null;
        }
        // Saved values go back; a vignette this class added is deactivated instead of left active.
        if(vignette!=null){vignette.intensity.value=originalIntensity;vignette.intensity.overrideState=originalOverride;vignette.color.value=originalColor;vignette.color.overrideState=originalColorOverride;vignette.active=originalActive;if(addedVignette)vignette.active=false;}
        // Destroying the object runs OnDestroy, which re-enables suspended cameras and releases
        // the texture.
        blackImage.enabled=false;transitioning=false;Destroy(gameObject);
    }

    void OnSceneLoaded(Scene scene,LoadSceneMode mode){
        // Reacts only to the destination scene during a transition.
        if(!transitioning||scene.name!=destination)return;
        blackImage.enabled=true;blackImage.color=Color.black;videoImage.enabled=false;videoBackgroundCamera.enabled=false;
        Volume[] volumes=FindObjectsOfType<Volume>(true);
        foreach(Volume volume in volumes)
            if(volume.isGlobal&&volume.enabled&&volume.gameObject.activeInHierarchy&&volume.sharedProfile!=null){
                VolumeProfile profile=volume.profile;addedVignette=!profile.TryGet(out vignette);
                if(addedVignette)vignette=profile.Add<Vignette>(true);
                originalIntensity=vignette.intensity.value;originalOverride=vignette.intensity.overrideState;originalActive=vignette.active;
                originalColor=vignette.color.value;originalColorOverride=vignette.color.overrideState;
                // The new scene opens under a full-strength black vignette that the reveal loop
                // eases back.
                vignette.active=true;vignette.color.Override(Color.black);vignette.intensity.Override(1f);
                // Only the first matching global volume is changed.
                break;
            }
        Cursor.visible=false;
    }

    void SuspendOldSceneCameras(){
        // Called before activation, so the active scene is still the one being left.
        Scene preSwitchScene=SceneManager.GetActiveScene();
        foreach(Camera camera in Camera.allCameras)
            if(camera!=null&&camera.enabled&&camera.gameObject.scene==preSwitchScene){suspendedCameras.Add(camera);camera.enabled=false;}
    }

    void RestoreLoadingPriority(){
        if(!loadingPriorityChanged)return;
        Application.backgroundLoadingPriority=previousLoadingPriority;loadingPriorityChanged=false;
    }
    void OnVideoEnded(VideoPlayer source)=>videoEnded=true;
    void OnVideoError(VideoPlayer source,string message){videoFailed=true;Debug.LogWarning("书桌交互：过场视频播放失败："+message,this);}

    void OnDestroy(){
        SceneManager.sceneLoaded-=OnSceneLoaded;
        RestoreLoadingPriority();
        foreach(Camera c in suspendedCameras)if(c!=null)c.enabled=true;
        if(player!=null){player.loopPointReached-=OnVideoEnded;player.errorReceived-=OnVideoError;player.targetTexture=null;}
        if(target!=null){target.Release();Destroy(target);}
        if(instance==this)instance=null;
    }
}
