/*
 * Plays one numbered exercise video and runs its on-screen player controls. InitVideo resets the
 * per-video state, loads subtitles and asks the downloader whether the file must be fetched;
 * SetPlayerState then either waits in state 5 or points the VideoPlayer at the local file, routes
 * its audio tracks and starts PrepareVideo. Update runs every frame: it fits the video to a
 * 1280x720 aspect, finishes the delayed start, fades the overlay, reacts to download status flags,
 * refreshes buttons and shows the time, position bar and subtitles. Near the end of a clip
 * SetEndImage either chains to the next video or shows a random end text, and the loopPointReached
 * event moves the player to state 3. Much of the state lives in the static globals class: selected
 * and current video, download flags, and the iPgmState mute/subtitle bits that Update writes back.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using System.Collections;
using System;
using TMPro;

public class vplayer : MonoBehaviour
{
    /// <summary>
    /// Stays true until the first InitVideo has applied the saved toggles. Until then Update does
    /// not copy the toggles into globals.iPgmState, so that setup is not saved as a user change.
    /// </summary>
    private bool bInit = true;
    public dbUser dbUser;
    public GameObject goDuringPlay;
    /// <summary>
    /// Video number plus globals.GetFileExtension(). SetPlayerState joins it to globals.sDataPath
    /// to form the player URL.
    /// </summary>
    private string sVideoFile = "";
    /// <summary>
    /// Overlay alpha in 0..1 for imgFade. Update moves it at 3 per second: toward 1 while bFadeDir
    /// is true and toward 0 while it is false.
    /// </summary>
    private float fFade = 1f;
    private bool bFadeDir = true;
    private bool bMenuHide = true;
    public Animation animMenuFade;
    public GameObject goMenuPlayer;
    public TextMeshProUGUI txtDuration;
    public TextMeshProUGUI txtDurationBig;
    /// <summary>
    /// Last subtitle shown. txtSrt.text is written only when the subtitle differs from this. It is
    /// static, so every instance shares it.
    /// </summary>
    private static string sSubtitlePrev = "";
    /// <summary>
    /// Playback fraction from the previous frame. A change of more than 0.01 tells Update that a
    /// seek has landed.
    /// </summary>
    private float fPrevPos;
    public RawImage raw;
    private float fCanvasScale;
    public VideoPlayer player;
    public AudioSource aSourceSpeak;
    public AudioSource aSourceMusic;
    public Toggle tglSubtitles;
    public Toggle tglSubtitlesBig;
    public Toggle tglSubtitlesP;
    public Image subtitles;
    public Slider bar;
    public Slider bar2;
    public Slider barBig;
    public Slider bar2Big;
    public Button btnPlay;
    public Button btnPlayBig;
    public Button btnPlayP;
    public Button btnPause;
    public Button btnPauseBig;
    public Button btnPauseP;
    public GameObject btnPausePlayer;
    public Button btnReplay;
    public Button btnReplayBig;
    public Button btnReplayP;
    public Button btnStop;
    public Button btnStopBig;
    public Button btnStopP;
    public Button btnBack;
    public Button btnBackBig;
    public Button btnBackP;
    public Image imgFadeOrg;
    public downloader dnlr;
    public dbSrt srt;
    public Text txtSrt;
    public Canvas canvas;
    public Slider sldVolume;
    public Slider sldVolumeBig;
    public Toggle tglMute;
    public Toggle tglFavourite;
    public Toggle tglFavouriteBig;
    public Toggle tglFavouriteP;
    /// <summary>
    /// Set by Seek. While true, Update does not move the bars and PlayerMenuHandler keeps
    /// restarting its hide count.
    /// </summary>
    private bool bSeekPending = false;
    /// <summary>
    /// Time.time of the last accepted seek.
    /// </summary>
    private float clickDelay = 0.0f;
    public favourites objFavourites;
    public Image imgFade;
    public Image imgInstructions;
    public TextMeshProUGUI txtExname;
    public TextMeshProUGUI txtFade;
    public GameObject imgEndButtons;
    public GameObject goError;
    public GoalProgress objGoalProgress;


    int iPlayerState = 0;  // 0:not started;  1:playing;  2:pause/start;  3:finised video 5:waiting to load;
    private int iSelectedVideo = 0;
    private VideoClip video;
    private bool bSubtitlesPrev;
    private bool bVideoReady;
    private bool bSeek;

    /// <summary>
    /// While bMouseovermenu is true, PlayerMenuHandler never hides the menu.
    /// </summary>
    public void PlayerMenuEnter()
    {
        bMouseovermenu = true;
    }

    public void PlayerMenuLeave()
    {
        bMouseovermenu = false;
    }

    /// <summary>
    /// Hides the player menu after more than 100 frames of playback with no mouse movement, counted
    /// in video frames rather than seconds. For example, if the mouse stops at frame 400, Fadetime
    /// is 400 and the menu hides once the frame passes 500. That happens only in state 1, outside
    /// portrait, and with the pointer off the menu. Any mouse move, or leaving state 1 while
    /// hidden, shows the menu again and restarts the count.
    /// </summary>
    void PlayerMenuHandler()
    {
        // A seek makes the frame jump, so the count restarts from the new frame until the seek
        // settles.
        if (bSeekPending)
            Fadetime = player.frame;

        // bMenuHideState is 0 while shown and 1 while hidden. Checking it keeps each animation
        // from restarting every frame.
        if (1 == iPlayerState && bMenuHideState == 0 && player.frame > 0 && player.frame > Fadetime + 100 && globals.Orientation != UnityEngine.DeviceOrientation.Portrait && bMouseovermenu == false)
        {
            animMenuFade.Play("MenuPlayerHide");
            bMenuHideState = 1;
        }
        if (v3MousePosPrev != Input.mousePosition || (iPlayerState != 1 && bMenuHideState == 1))
        {
            Fadetime = player.frame;
            v3MousePosPrev = Input.mousePosition;
            if (bMenuHideState == 1)
            {
                animMenuFade.Play("MenuPlayerShow");
                bMenuHideState = 0;
            }
        }
    }

    /// <summary>
    /// If a bulk download is flagged, it only clears the flag. Otherwise it switches to the player
    /// state and starts globals.iSelectedVideo as a non-replay, which also picks the next random
    /// video.
    /// </summary>
    void exPlayClickManySub()
    {
        if (globals.bDownloadAll)
        {
            globals.bDownloadAll = false;
        }
        else
        {
            globals.iProgramState = (int)globals.eMainState.ePlayer;
            InitVideo(globals.iSelectedVideo, false);
        }
    }

    /// <summary>
    /// Picks the end-text key family from the video id range, then a random index from 1 to the
    /// family's count. Random.Range with int arguments excludes its maximum, hence the +1. Ids in
    /// no listed range keep the movement default of 23. For example, id 1705 gives
    /// "_ENDTEXT_VOICE_" plus 1..12, such as "_ENDTEXT_VOICE_7", which parser.Txt resolves.
    /// </summary>
    string GetEndText(int videoId)
    {
        string endTextType = "_ENDTEXT_MOVEMENT_";
        int endTextCount = 23;

        Debug.Log("GetEndText:" + videoId.ToString());
        if ((videoId >= 101 && videoId <= 199) || (videoId >= 201 && videoId <= 299) || (videoId >= 301 && videoId <= 399) || (videoId >= 401 && videoId <= 499) || (videoId >= 601 && videoId <= 699) || (videoId >= 701 && videoId <= 799)|| (videoId >= 801 && videoId <= 899) || (videoId >= 2001 && videoId <= 2099) || (videoId >= 1001 && videoId <= 1099) || (videoId >= 1201 && videoId <= 1299) || (videoId >= 1401 && videoId <= 1499) || (videoId >= 1501 && videoId <= 1599) || (videoId >= 1601 && videoId <= 1699) || (videoId >= 1801 && videoId <= 1899))
        {
            endTextType = "_ENDTEXT_MOVEMENT_";
            endTextCount = 23;
        }
        if ((videoId >= 501 && videoId <= 599) || (videoId >= 1901 && videoId <= 1999))
        {
            endTextType = "_ENDTEXT_FACE_";
            endTextCount = 15;
        }
        if (videoId >= 1701 && videoId <= 1799)
        {
            endTextType = "_ENDTEXT_VOICE_";
            endTextCount = 12;
        }
        if ((videoId >= 901 && videoId <= 999) || (videoId >= 1101 && videoId <= 1199))
        {
            endTextType = "_ENDTEXT_MINDFULNESS_";
            endTextCount = 12;
        }
        if (videoId >= 1301 && videoId <= 1399)
        {
            endTextType = "_ENDTEXT_ERGONOMICS_";
            endTextCount = 11;
        }

        // The upper bound is exclusive, so with endTextCount 15 this returns 1..15.
        int iRand = UnityEngine.Random.Range(1, endTextCount + 1);

        return parser.Txt(endTextType+iRand.ToString());
    }

    /// <summary>
    /// Single play: iPlayCount 1 makes SetEndImage show the end screen after this one video. The
    /// goal percentage is stored before playback in globals.fGoalStateBeforeSet, and this happens
    /// even when only the bulk-download flag gets cleared.
    /// </summary>
    public void exPlayClick()
    {
        globals.iPlayCount = 1;

        (int num, int total, int percent) = objGoalProgress.CalculateGoalProgress();

        Debug.Log(string.Format("exPlayClickMany Goal Progress: {0}/{1} ({2}%)", num, total, percent));
        globals.fGoalStateBeforeSet = percent;

        if (globals.bDownloadAll)
        {
            globals.bDownloadAll = false;
        }
        else
        {
            globals.iProgramState = (int)globals.eMainState.ePlayer;
            InitVideo(globals.iSelectedVideo, false);
        }
    }

    /// <summary>
    /// Does not touch globals.iPlayCount, so the count already set decides how many videos chain
    /// through SetEndImage.
    /// </summary>
    public void exPlayClickMany()
    {
        (int num, int total, int percent) = objGoalProgress.CalculateGoalProgress();

        Debug.Log(string.Format("exPlayClickMany Goal Progress: {0}/{1} ({2}%)", num, total, percent));
        globals.fGoalStateBeforeSet = percent;

        exPlayClickManySub();
    }

    /// <summary>
    /// Update calls this once per clip, near its end. With iPlayCount 3 the first end leaves 2 and
    /// chains, the second leaves 1 and chains, and the third reaches 0 and shows the end text and
    /// buttons. The favourite toggles are hidden in both cases, and InitVideo shows them again for
    /// the next video.
    /// </summary>
    void SetEndImage()
    {
        globals.iPlayCount--;
        tglFavourite.gameObject.SetActive(false);
        tglFavouriteBig.gameObject.SetActive(false);
        tglFavouriteP.gameObject.SetActive(false);

        if (globals.iPlayCount > 0)
        {
            exPlayClickManySub();
        }
        else
        {
            imgInstructions.canvasRenderer.SetAlpha(0);
            txtExname.text = "";
            txtFade.text = GetEndText(iSelectedVideo);
            txtFade.canvasRenderer.SetAlpha(1);
            imgEndButtons.SetActive(true);
        }
    }

    /// <summary>
    /// Makes the overlay fully opaque and sets it to stay faded in. It shows the exercise name from
    /// the "EX_" plus id text key, or a blank for id 0, and hides the end buttons.
    /// </summary>
    void ShowExInstructions()
    {
        imgEndButtons.SetActive(false);
        fFade = 1f;
        bFadeDir = true;
        imgFade.GetComponent<CanvasGroup>().alpha = fFade;
        txtFade.text = "";
        if(globals.iCurrentVideo==0)
        {
            txtExname.text = "";
        }
        else
        {
            txtExname.text = parser.Txt("EX_" + globals.iCurrentVideo.ToString());
        }
        imgInstructions.canvasRenderer.SetAlpha(1);
    }

    /// <summary>
    /// Puts this video back into globals.iSelectedVideo and passes bReplay true, so InitVideo keeps
    /// it instead of drawing a new random one.
    /// </summary>
    public void ReplayVideo()
    {
        globals.iSelectedVideo = iSelectedVideo;
        InitVideo(iSelectedVideo, true);
    }

    /// <summary>
    /// Prepares a video for playback. doDownloadCheck returning 1 sends the player to state 5 and
    /// starts a download, and Update later moves it to state 1 when globals.iDownloadStatus becomes
    /// 1. Any other result starts state 1 at once from the local file. Toggles, volume and
    /// favourite controls are then refreshed from globals.
    /// </summary>
    public void InitVideo(int iVideo, bool bReplay = false)
    {
        int iSkip = 0;

        // Resetting to 0 first means the SetPlayerState call below is never dropped by its
        // same-state check, even when the previous video was also in state 1 or 5.
        iPlayerState = 0;
        dbUser.LogView(iVideo, 1);
        // Cancels any delayed start still pending from a previous video until PrepareVideo sets it
        // again.
        fBegintime = 0;
        iSelectedVideo = iVideo;
        srt.LoadSrt(iSelectedVideo);

        txtSrt.CrossFadeAlpha(1, 0.3f, false);

        goError.SetActive(false);

        globals.bVideoPrepared = false;
        imgFade.sprite = imgFadeOrg.sprite;
        globals.bDownloadAll = false;
        sVideoFile = iVideo.ToString() + globals.GetFileExtension();
        iSkip = dnlr.doDownloadCheck(sVideoFile);
        if (1 == iSkip)
        {
            SetPlayerState(5);
            dnlr.doDownload(iVideo.ToString(),false);
        }
        else
        {
            SetPlayerState(1);
        }

        // The current video becomes the selected one. The callers in this class set
        // globals.iSelectedVideo to iVideo first.
        globals.iCurrentVideo = globals.iSelectedVideo;
        // A new play draws the next random video, which exPlayClickManySub uses when clips are
        // chained.
        if (!bReplay)
            globals.iSelectedVideo = globals.GetRandomVideo();

        Debug.Log("vplayer: iCurrentVideo:" + globals.iCurrentVideo.ToString() + " iSelectedVideo:" + globals.iSelectedVideo.ToString());

        ShowExInstructions();
        // Stored volume is scaled by 1000; for example, 750 becomes a slider value of 0.75.
        sldVolume.value = globals.iVolume / 1000f;
        sldVolumeBig.value = globals.iVolume / 1000f;
        
        // Bit 1 of iPgmState is mute and bit 2 is subtitles. For example, 3 means muted with
        // subtitles on. Update rebuilds these bits from the toggles.
        if((globals.iPgmState & 1) >0)
        {
            tglMute.isOn = true;
        }
        else
        {
            tglMute.isOn = false;
        }
        if ((globals.iPgmState & 2) > 0)
        {
            tglSubtitles.isOn = true;
            tglSubtitlesBig.isOn = true;
            tglSubtitlesP.isOn = true;
        }
        else
        {
            tglSubtitles.isOn = false;
            tglSubtitlesBig.isOn = false;
            tglSubtitlesP.isOn = false;
        }
        bInit = false;

        // The toggles are inverted: isOn true means the video is not a favourite yet. When that
        // holds and 50 favourites already exist, the toggles are hidden so no more can be added.
        tglFavourite.isOn = !objFavourites.isFav(iVideo);
        tglFavouriteBig.isOn = !objFavourites.isFav(iVideo);
        tglFavouriteP.isOn = !objFavourites.isFav(iVideo);
        if(tglFavourite.isOn && globals.iFavCount>=50)
        {
            tglFavourite.gameObject.SetActive(false);
            tglFavouriteBig.gameObject.SetActive(false);
            tglFavouriteP.gameObject.SetActive(false);
        }
        else
        {
            tglFavourite.gameObject.SetActive(true);
            tglFavouriteBig.gameObject.SetActive(true);
            tglFavouriteP.gameObject.SetActive(true);
        }
        // Removed first, so CheckOver stays subscribed once however many videos are loaded.
        player.loopPointReached -= CheckOver;
        player.loopPointReached += CheckOver;
    }

    void PlayError()
    {
        goError.SetActive(true);
    }

    /// <summary>
    /// Waits 1 s, then calls Play followed by Pause and records Time.time in fBegintime. Update
    /// calls Play 1.5 s after that, which also allows pausing, and starts the fade-out at 2 s.
    /// </summary>
    public IEnumerator PrepareVideo()
    {
        yield return new WaitForSeconds(1.0f);
        player.Play();
        player.Pause();
        fBegintime = Time.time;
    }

    /// <summary>
    /// Moves the player between states. A call with the current state does nothing, and pausing (2)
    /// is refused until globals.bVideoPrepared is set. Entering 1 from any state other than 2 loads
    /// the URL and audio routing, while entering it from 2 only resumes. The new state is stored
    /// only at the end, so every check inside still sees the old state.
    /// </summary>
    public void SetPlayerState(int iPlayerStateNew)
    {
        print("SetPlayerState iPlayerState" + iPlayerState.ToString() + " iPlayerStateNew:" + iPlayerStateNew.ToString());
        if (iPlayerState == iPlayerStateNew)
            return;
        // Runs before the pause guard, so even a refused pause resets the exit timer.
        globals.ExitTimerReset();
        if (2 == iPlayerStateNew && globals.bVideoPrepared == false)
            return;
        if (1 == iPlayerStateNew)
        {
            if(iPlayerState == 5)
            {
                player.Stop();
            }
            globals.bDownloading = false;
            // The screen never sleeps while a video is playing. Every other state restores the
            // system setting.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            if (iPlayerState != 2)
            {
                imgFade.sprite = imgFadeOrg.sprite;
                ShowExInstructions();
            }
            if (iPlayerState != 2)
            {
                string sUrl = globals.sDataPath + "/" + sVideoFile;
                player.url = sUrl;
                player.isLooping = false;
                player.audioOutputMode = VideoAudioOutputMode.AudioSource;
                Debug.Log(SystemInfo.operatingSystem);
                // H.264 files carry 14 audio tracks: speech on indices 0..12 and music on 13.
                // Exactly one speech track is enabled, plus music when globals.bMusic is set. The
                // two go to separate AudioSources. A language setting outside 1..15 keeps the
                // default iSpeak of 2.
                if (globals.iEncoding == (int)globals.videoSystem.EnumEncodingH264)
                {
                    ushort ENG = 0;
                    ushort DE = 1;
                    ushort ESP = 2;
                    ushort FI = 4;
                    ushort FR = 3;
                    ushort IT = 5;
                    ushort JPN = 6;
                    ushort KUR = 7;
                    ushort NL = 8;
                    ushort PL = 9;
                    ushort PT = 10;
                    ushort SR = 11;
                    ushort SV = 12;
                    ushort MUS = 13;
                    ushort iSpeak = ESP;

                    if (globals.iSettingsLanguage == 1)//EN
                    {
                        iSpeak = ENG;
                    }
                    else if (globals.iSettingsLanguage == 2)//ES
                    {
                        iSpeak = DE;
                    }
                    else if (globals.iSettingsLanguage == 3)//FI
                    {
                        iSpeak = ESP;
                    }
                    else if (globals.iSettingsLanguage == 4)//FR CA
                    {
                        iSpeak = DE;
                    }
                    else if (globals.iSettingsLanguage == 5)//FR IT
                    {
                        iSpeak = FR;
                    }
                    else if (globals.iSettingsLanguage == 6)//JP
                    {
                        iSpeak = SV;
                    }
                    else if (globals.iSettingsLanguage == 7)//KR
                    {
                        iSpeak = FI;
                    }
                    else if (globals.iSettingsLanguage == 8)//KUR TR
                    {
                        iSpeak = IT;
                    }
                    else if (globals.iSettingsLanguage == 9)//NL
                    {
                        iSpeak = DE;
                    }
                    else if (globals.iSettingsLanguage == 10)//PL
                    {
                        iSpeak = JPN;
                    }
                    else if (globals.iSettingsLanguage == 11)//PT
                    {
                        iSpeak = KUR;
                    }
                    else if (globals.iSettingsLanguage == 12)//PT BR
                    {
                        iSpeak = NL;
                    }
                    else if (globals.iSettingsLanguage == 13)//RU
                    {
                        iSpeak = PL;
                    }
                    else if (globals.iSettingsLanguage == 14)//SE
                    {
                        iSpeak = PT;
                    }
                    else if (globals.iSettingsLanguage == 15)//ZC
                    {
                        iSpeak = SR;
                    }
                    // The VideoPlayer only lets you enable and route track indices below
                    // controlledAudioTrackCount, so the count must be 14 before indices up to 13
                    // are used.
                    player.controlledAudioTrackCount = 14;
                    player.EnableAudioTrack(0, false);
                    player.EnableAudioTrack(1, false);
                    player.EnableAudioTrack(2, false);
                    player.EnableAudioTrack(3, false);
                    player.EnableAudioTrack(4, false);
                    player.EnableAudioTrack(5, false);
                    player.EnableAudioTrack(6, false);
                    player.EnableAudioTrack(7, false);
                    player.EnableAudioTrack(8, false);
                    player.EnableAudioTrack(9, false);
                    player.EnableAudioTrack(10, false);
                    player.EnableAudioTrack(11, false);
                    player.EnableAudioTrack(12, false);
                    if (globals.bMusic)
                    {
                        player.EnableAudioTrack(MUS, true);
                    }
                    else
                    {
                        player.EnableAudioTrack(MUS, false);
                    }
                    player.EnableAudioTrack(iSpeak, true);
                    player.SetTargetAudioSource(iSpeak, aSourceSpeak);
                    player.SetTargetAudioSource(MUS, aSourceMusic);
                }
                else
                {
                    // Other encodings have a single track, routed to the AudioSources.
                    player.controlledAudioTrackCount = 1;
                    player.EnableAudioTrack(0, true);
                    player.SetTargetAudioSource(0, aSourceSpeak);
                    player.SetTargetAudioSource(0, aSourceMusic);
                }
                // Playback itself starts later, through PrepareVideo and Update. The old subtitle
                // is cleared now.
                StartCoroutine(PrepareVideo());
                txtSrt.text = "";
            }
            else
            {
                // Resuming from pause keeps the loaded clip and its position.
                player.Play();
            }
        }
        else
        {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        if (2 == iPlayerStateNew)
        {
            Debug.Log("Pause");
            player.Pause();
        }
        if (3 == iPlayerStateNew)
        {
            fFade = 0f;
            player.Stop();
            txtSrt.text = "";
        }
        if (5 == iPlayerStateNew)
        {
            // Stays true until a finished download moves the player to state 1 or Update reports a
            // download error.
            globals.bDownloading = true;
        }

        iPlayerState = iPlayerStateNew;
    }

    /// <summary>
    /// Converts the drag bar's 0..1 value into a frame and jumps there. The small-screen layout
    /// reads bar2Big and the other reads bar2. The target is clamped to 26 frames before the end,
    /// just outside the last-25-frame window where Update triggers SetEndImage. For example,
    /// frameCount 3000 and a value of 0.995 give 2985, and 2985 + 26 &gt; 3000 clamps it to 2974.
    /// </summary>
    public void Seek()
    {
        long lFrame = 0;

        if (globals.bGuiSmallScreen)
        {
            lFrame = (long)((float)player.frameCount * (float)bar2Big.value);
        }
        else
        {
            lFrame = (long)((float)player.frameCount * (float)bar2.value);
        }
        if ((ulong)(lFrame + 26) > player.frameCount)
            lFrame = (long)player.frameCount - 26;
        // Seeks closer than 0.5 s apart are dropped. bSeekPending then freezes the bar updates in
        // Update until the playback position visibly moves.
        if ((Time.time - clickDelay) > 0.5)
        {
            if (globals.bGuiSmallScreen)
            {
                print("Seek big");
                player.frame = lFrame;
                barBig.value = bar2Big.value;
            }
            else
            {
                player.frame = lFrame;
                bar.value = bar2.value;
            }

            clickDelay = Time.time;
            bSeekPending = true;
        }
    }

    /// <summary>
    /// Called every frame. It shows or hides the play, pause, replay, stop and back buttons for the
    /// current state in all three control sets (plain, Big, P). State 5 hides the bars and returns
    /// early, so the orientation branch below cannot show them again. On a small screen, portrait
    /// hides the plain bars and LandscapeLeft shows all four, while other orientations leave them
    /// unchanged.
    /// </summary>
    void SetPlayerIcons()
    {
        btnPausePlayer.gameObject.SetActive(false);

        if (0 == iPlayerState)
        {
            btnPlay.gameObject.SetActive(false);
            btnPause.gameObject.SetActive(false);
            btnReplay.gameObject.SetActive(false);
            btnPlayBig.gameObject.SetActive(false);
            btnPauseBig.gameObject.SetActive(false);
            btnReplayBig.gameObject.SetActive(false);
            btnPlayP.gameObject.SetActive(false);
            btnPauseP.gameObject.SetActive(false);
            btnReplayP.gameObject.SetActive(false);
            btnBack.gameObject.SetActive(true);
            btnBackBig.gameObject.SetActive(true);
            btnBackP.gameObject.SetActive(true);
            btnStop.gameObject.SetActive(false);
            btnStopBig.gameObject.SetActive(false);
            btnStopP.gameObject.SetActive(false);
            goDuringPlay.SetActive(false);
        }
        if (1 == iPlayerState)
        {
            btnPausePlayer.gameObject.SetActive(true);
            btnPlay.gameObject.SetActive(false);
            btnPause.gameObject.SetActive(true);
            btnReplay.gameObject.SetActive(false);
            btnPlayBig.gameObject.SetActive(false);
            btnPauseBig.gameObject.SetActive(true);
            btnReplayBig.gameObject.SetActive(false);
            btnPlayP.gameObject.SetActive(false);
            btnPauseP.gameObject.SetActive(true);
            btnReplayP.gameObject.SetActive(false);
            btnBack.gameObject.SetActive(false);
            btnBackBig.gameObject.SetActive(false);
            btnBackP.gameObject.SetActive(false);
            btnStop.gameObject.SetActive(true);
            btnStopBig.gameObject.SetActive(true);
            btnStopP.gameObject.SetActive(true);
            goDuringPlay.SetActive(true);
        }
        if (2 == iPlayerState)
        {
            btnPausePlayer.gameObject.SetActive(true);
            btnPlay.gameObject.SetActive(true);
            btnPause.gameObject.SetActive(false);
            btnReplay.gameObject.SetActive(false);
            btnPlayBig.gameObject.SetActive(true);
            btnPauseBig.gameObject.SetActive(false);
            btnReplayBig.gameObject.SetActive(false);
            btnPlayP.gameObject.SetActive(true);
            btnPauseP.gameObject.SetActive(false);
            btnReplayP.gameObject.SetActive(false);
            btnBack.gameObject.SetActive(false);
            btnBackBig.gameObject.SetActive(false);
            btnBackP.gameObject.SetActive(false);
            btnStop.gameObject.SetActive(true);
            btnStopBig.gameObject.SetActive(true);
            btnStopP.gameObject.SetActive(true);
            goDuringPlay.SetActive(true);
        }
        if (3 == iPlayerState)
        {
            btnPlay.gameObject.SetActive(false);
            btnPlayBig.gameObject.SetActive(false);
            btnPlayP.gameObject.SetActive(false);
            btnPause.gameObject.SetActive(false);
            btnPauseBig.gameObject.SetActive(false);
            btnPauseP.gameObject.SetActive(false);
            btnPausePlayer.gameObject.SetActive(false);
            btnReplay.gameObject.SetActive(true);
            btnReplayBig.gameObject.SetActive(true);
            btnReplayP.gameObject.SetActive(true);
            btnBack.gameObject.SetActive(true);
            btnBackBig.gameObject.SetActive(true);
            btnBackP.gameObject.SetActive(true);
            btnStop.gameObject.SetActive(false);
            btnStopBig.gameObject.SetActive(false);
            btnStopP.gameObject.SetActive(false);
            goDuringPlay.SetActive(false);
        }
        if (5 == iPlayerState)
        {
            btnPlay.gameObject.SetActive(false);
            btnPause.gameObject.SetActive(false);
            btnReplay.gameObject.SetActive(false);
            btnPlayBig.gameObject.SetActive(false);
            btnPauseBig.gameObject.SetActive(false);
            btnReplayBig.gameObject.SetActive(false);
            btnPlayP.gameObject.SetActive(false);
            btnPauseP.gameObject.SetActive(false);
            btnReplayP.gameObject.SetActive(false);
            bar.gameObject.SetActive(false);
            bar2.gameObject.SetActive(false);
            barBig.gameObject.SetActive(false);
            bar2Big.gameObject.SetActive(false);
            btnBack.gameObject.SetActive(true);
            btnBackBig.gameObject.SetActive(true);
            btnBackP.gameObject.SetActive(true);
            btnStop.gameObject.SetActive(false);
            btnStopBig.gameObject.SetActive(false);
            btnStopP.gameObject.SetActive(false);
            goDuringPlay.SetActive(false);
            return;
        }

        if (globals.bGuiSmallScreen)
        {
            if (globals.Orientation == UnityEngine.DeviceOrientation.Portrait)
            {
                bar.gameObject.SetActive(false);
                bar2.gameObject.SetActive(false);
            }
            if (globals.Orientation == UnityEngine.DeviceOrientation.LandscapeLeft)
            {
                bar.gameObject.SetActive(true);
                bar2.gameObject.SetActive(true);
                barBig.gameObject.SetActive(true);
                bar2Big.gameObject.SetActive(true);
            }
        }
        else
        {
            bar.gameObject.SetActive(true);
            bar2.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Reads the subtitle toggle for the active layout. When its value changes, it fades the text
    /// and copies the value to all three toggles, so switching layouts keeps the choice. Rows are
    /// scanned in milliseconds and the last matching row wins. For example, dTime 12.3456 gives
    /// 12345 ms, which matches a row running 12000..14000. With no match the string stays empty and
    /// the text is cleared.
    /// </summary>
    void ShowSubtitles(double dTime)
    {
        int ii = 0;
        int msec = 0;
        string sSubtitle = "";
        bool bShowSubtitles = false;

        if (globals.bGuiSmallScreen)
        {
            if (globals.Orientation == UnityEngine.DeviceOrientation.Portrait)
            {
                bShowSubtitles = tglSubtitlesP.isOn;
            }
            if (globals.Orientation == UnityEngine.DeviceOrientation.LandscapeLeft)
            {
                bShowSubtitles = tglSubtitlesBig.isOn;
            }
        }
        else
        {
            bShowSubtitles = tglSubtitles.isOn;
        }
        if (bSubtitlesPrev != bShowSubtitles)
        {
            if (bShowSubtitles)
            {
                txtSrt.CrossFadeAlpha(1, 0.5f, false);
            }
            else
            {
                txtSrt.CrossFadeAlpha(0, 0.5f, false);
                sSubtitle = "";
            }
            bSubtitlesPrev = bShowSubtitles;
            tglSubtitles.isOn = bShowSubtitles;
            tglSubtitlesP.isOn = bShowSubtitles;
            tglSubtitlesBig.isOn = bShowSubtitles;
        }
        if (!bShowSubtitles)
            return;
        msec =(int)(dTime*1000d);
        for (; ii < globals.iSubtitleRows; ii++)
        {
            if (msec >= globals.srt_begin[ii] && msec <= globals.srt_end[ii])
            {
                sSubtitle = globals.srt_subtitles[ii];
            }
        }
        
        // Writing the text only on change avoids redrawing it every frame.
        if (sSubtitlePrev != sSubtitle)
        {
            txtSrt.text = sSubtitle;
        }
        sSubtitlePrev = sSubtitle;
    }

    /// <summary>
    /// Runs once per frame. It handles menu hiding, video sizing, the delayed start, fading,
    /// download results, button icons, the time display, end detection, seeking and subtitles.
    /// Finally it saves toggle changes into globals.
    /// </summary>
    void Update()
    {
        PlayerMenuHandler();
        fCanvasScale = canvas.scaleFactor;
        int iScreenHeight = 0;
        int iScreenWidth = 0;
        float fScale = 1;
        float fScaleWidth = 0;
        float fScaleHeight = 0;

        iScreenWidth = Screen.width;
        iScreenHeight = Screen.height;
        // Fits a 1280x720 frame into the screen using the smaller of the two ratios, then divides
        // by the canvas scale to get canvas units. For example, a 1000x1000 screen gives ratios
        // 1.389 and 0.781, so fScale is 0.781 and the size is 1000x562 pixels before the canvas
        // scale is applied.
        fScaleHeight = iScreenHeight / 720f;
        fScaleWidth = iScreenWidth / 1280f;

        if (fScaleHeight < fScaleWidth)
        {
            fScale = fScaleHeight;
        }
        else
        {
            fScale = fScaleWidth;
        }

        iScreenHeight = (int)(720 * fScale * (1 / fCanvasScale));
        iScreenWidth = (int)(1280 * fScale * 1 / fCanvasScale);

        raw.GetComponent<RectTransform>().sizeDelta = new Vector2(iScreenWidth, iScreenHeight);
        imgFade.GetComponent<RectTransform>().sizeDelta = new Vector2(iScreenWidth, iScreenHeight);
        if (globals.bGuiSmallScreen)
        {
            // anchoredPosition is measured from the centre, so this puts the subtitles about 65
            // units above the bottom edge of the video. With a height of 720 the y value is -294.
            subtitles.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 1 - iScreenHeight / 2 + 65f);
        }
        else
        {
            subtitles.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 1 - iScreenHeight / 2 + 65f);
        }

        if (iPlayerState == 1 || iPlayerState == 2 || iPlayerState == 5)
        {
            
            raw.texture = player.texture;
            // During the window from 1.5 s to 2 s after PrepareVideo paused, Play is called every
            // frame and pausing becomes allowed. At 2 s the window closes and the overlay starts
            // fading out.
            if (fBegintime > 0 && ((fBegintime + 1.5f) < Time.time))
            {
                player.Play();
                globals.bVideoPrepared = true;
            }
            if (fBegintime > 0 && ((fBegintime + 2f) < Time.time))
            {
                fBegintime = 0;
                bFadeDir = false;
            }
            // While waiting for a download, the overlay alpha is left as it is.
            if (iPlayerState != 5)
            {
                if (bFadeDir == false && fFade >= 0f)
                {
                    fFade -= Time.deltaTime * 3f;
                    if (fFade < 0f)
                        fFade = 0f;
                }
                if (bFadeDir == true && fFade <= 1f)
                {
                    fFade += Time.deltaTime * 3f;
                    if (fFade > 1f)
                        fFade = 1f;
                }
                imgFade.GetComponent<CanvasGroup>().alpha = fFade;
            }
        }

        // Status 1 means a download finished, and status 2 means it failed. Each resets the status
        // to 0, so it is handled once. The finished case starts playback only while the program is
        // in the player state and no bulk download is flagged.
        if (1 == globals.iDownloadStatus && globals.bDownloadAll ==false && globals.iProgramState == (int)globals.eMainState.ePlayer)
        {
            globals.iDownloadStatus = 0;
            SetPlayerState(1);
        }
        if (2 == globals.iDownloadStatus && globals.bDownloadAll == false)
        {
            globals.bDownloading = false;
            globals.iDownloadStatus = 0;
            PlayError();
        }
        SetPlayerIcons();

        // While waiting in state 5, whatever clip the player holds restarts when it reaches its
        // last frame, so it loops.
        if (iPlayerState == 5)
        {
            if (player.frame == (long)player.frameCount && player.frameCount > 0)
            {
                player.Stop();
                player.Play();
            }
        }

        if (iPlayerState == 1)
        {
            float fPos = 0;
            int sec = 0;
            int totSec = 0;
            int min = 0;
            int totMin = 0;
            string time = "";

            fPos = ((float)player.frame) / ((float)player.frameCount);

            if (player.frameRate > 0 && player.frame > 0)
            {
                // Whole seconds from frame counts and the integer frame rate. For example, frame
                // 4530 at 30 fps is 151 s, shown as 02:31, and 9000 frames is 05:00. The text
                // reads "02:31 / 05:00".
                sec = (int)player.frame / (int)player.frameRate;
                min = sec / 60;
                sec -= min * 60;
                totSec = (int)player.frameCount / (int)player.frameRate;
                totMin = totSec / 60;
                totSec -= totMin * 60;
                time = min.ToString("D2") + ":" + sec.ToString("D2") + " / " + totMin.ToString("D2") + ":" + totSec.ToString("D2");
                txtDuration.text = time;
                txtDurationBig.text = time;
            }
            else
            {
                txtDuration.text = "";
                txtDurationBig.text = "";
            }

            // Fires once per clip, after the start fade-out has finished. Setting bFadeDir true
            // fades the overlay back in and blocks this check from firing again. With 3000 frames
            // it fires at frame 2976.
            if (player.frame > (long)(player.frameCount - 25) && player.frameCount > 0 && bFadeDir == false)
            {
                bFadeDir = true;
                SetEndImage();
            }

            // A move of more than 1% between frames means the seek has landed, so the bars may
            // follow playback again.
            if (fPos > fPrevPos + 0.01 || fPos < fPrevPos - 0.01)
                bSeekPending = false;
            fPrevPos = fPos;

            // The bars follow playback only 0.3 s after the last seek and once no seek is pending.
            if ((Time.time - clickDelay) > 0.3 && bSeekPending == false)
            {
                bar.value = fPrevPos;
                barBig.value = fPrevPos;
            }
            ShowSubtitles(player.time);
        }

        if (iPlayerState != 1 && iPlayerState != 2)
        {
            txtDuration.text = "";
        }

        // Rebuilds the mute and subtitle bits every frame. Only tglSubtitles is read, and
        // ShowSubtitles keeps it in step with the other two toggles. Any difference from the saved
        // bits is stored and flagged for saving, but not before InitVideo has run.
        iPgmStateLocal = 0;
        if (tglMute.isOn)
            iPgmStateLocal += 1;
        if (tglSubtitles.isOn)
            iPgmStateLocal += 2;
        if (iPgmStateLocal != globals.iPgmState && !bInit)
        {
            globals.iPgmState = iPgmStateLocal;
            globals.bSettingsNeedSave = true;
        }
    }

    /// <summary>
    /// Handler for the player's loopPointReached event. State 3 stops the player and clears the
    /// subtitle.
    /// </summary>
    void CheckOver(UnityEngine.Video.VideoPlayer vp)
    {
        SetPlayerState(3);
    }

    public void ChangeProgramState(int iNewState)
    {
        print("ChangeProgramState:" + iNewState.ToString());
        globals.iProgramState = iNewState;
    }

    /// <summary>
    /// Returns to whatever program state globals.iProgramStateLast holds.
    /// </summary>
    public void BackClick()
    {
        print("BackClick:" + globals.iProgramStateLast.ToString());
        globals.iProgramState = globals.iProgramStateLast;
    }

    void Start()
    {
    }

    /// <summary>
    /// Scratch value for the mute/subtitle bits that Update rebuilds.
    /// </summary>
    private int iPgmStateLocal = 0;
    /// <summary>
    /// Time.time recorded by PrepareVideo, or 0 when no delayed start is pending.
    /// </summary>
    private float fBegintime = 0.0f;
    private int iPositivePrevVideo = 0;
    /// <summary>
    /// Video frame at the last mouse move or menu show. PlayerMenuHandler hides the menu once the
    /// frame is more than 100 past it.
    /// </summary>
    private long Fadetime;
    /// <summary>
    /// 0 while the player menu is shown, 1 while hidden.
    /// </summary>
    private int bMenuHideState = 0;
    private Vector3 v3MousePosPrev = Vector3.zero;
    private int iPreviousVideo = 0;
    private bool bMouseovermenu = false;
    /// <summary>
    /// Switches between playing and paused. It does nothing in any other state, and SetPlayerState
    /// refuses the pause until the video is prepared.
    /// </summary>
    public void ChangePauseState()
    {
        Debug.Log("ChangePauseState");
        if (iPlayerState == 1)
        {
            SetPlayerState(2);
        }
        else if (iPlayerState == 2)
        {
            SetPlayerState(1);
        }
    }
}
