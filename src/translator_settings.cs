/*
 * Fills the settings screen's TextMeshPro labels from parser.Txt keys whenever
 * globals.iSettingsLanguage differs from the language last applied. Update compares the two
 * indexes and stores the new one in iPrevLanguage. It then rewrites every group in a single pass:
 * timing choices, exercise groups, body groups, weekdays, video encoding and quality, music,
 * notification sounds, posture, meeting notifications, tabs and checkboxes.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;

using UnityEngine.Video;

using SimpleSQL;

public class translator_settings : MonoBehaviour {
	//encoding 
	public  TextMeshProUGUI txtQuality;
	public  TextMeshProUGUI txtEncodingH264;
	public  TextMeshProUGUI txtEncodingVP8;
	public  TextMeshProUGUI txtEncodingH265;
	public  TextMeshProUGUI txtQualityLow;
	public  TextMeshProUGUI txtQualityMedium;
	public  TextMeshProUGUI txtQualityHigh;


	public  TextMeshProUGUI txtMusic;
	public  TextMeshProUGUI txtMusicOn;
	public  TextMeshProUGUI txtMusicOff;

	public  TextMeshProUGUI txtTiming30;
	public  TextMeshProUGUI txtTiming45;
	public  TextMeshProUGUI txtTiming60;
	public  TextMeshProUGUI txtTiming75;
	public  TextMeshProUGUI txtTiming90;
	public  TextMeshProUGUI txtTiming120;
	public  TextMeshProUGUI txtTimingOwn;
	public  TextMeshProUGUI txtTimingOff;
	
	/// <summary>
	/// These labels take the same sixteen keys, in the same order, that translator_programs uses
	/// for its program groups.
	/// </summary>
	public  TextMeshProUGUI txtExGroup1;
	public  TextMeshProUGUI txtExGroup2;
	public  TextMeshProUGUI txtExGroup3;
	public  TextMeshProUGUI txtExGroup4;
	public  TextMeshProUGUI txtExGroup5;
	public  TextMeshProUGUI txtExGroup6;
	public  TextMeshProUGUI txtExGroup7;
	public  TextMeshProUGUI txtExGroup8;
	public  TextMeshProUGUI txtExGroup9;
	public  TextMeshProUGUI txtExGroup10;
	public  TextMeshProUGUI txtExGroup11;
	public  TextMeshProUGUI txtExGroup12;
	public  TextMeshProUGUI txtExGroup13;
	public  TextMeshProUGUI txtExGroup14;
	public  TextMeshProUGUI txtExGroup15;
	public  TextMeshProUGUI txtExGroup16;

	public  TextMeshProUGUI txtLicValid;

	//days of week
	public  TextMeshProUGUI txtTiming;
	public  TextMeshProUGUI txtTimingDayMo;
	public  TextMeshProUGUI txtTimingDayTu;
	public  TextMeshProUGUI txtTimingDayWe;
	public  TextMeshProUGUI txtTimingDayThu;
	public  TextMeshProUGUI txtTimingDayFri;
	public  TextMeshProUGUI txtTimingDaySat;
	public  TextMeshProUGUI txtTimingDaySun;

	// sound
	public TextMeshProUGUI txtNotificationSound;
	public TextMeshProUGUI txtNotificationSoundWaves;
	public TextMeshProUGUI txtNotificationSoundBirds;
	public TextMeshProUGUI txtNotificationSoundWhistle;
	public TextMeshProUGUI txtNotificationSoundDefault;
	public TextMeshProUGUI txtNotificationSoundMute;

	//movement (sitting or standing)
	public TextMeshProUGUI txtSitting;
	public TextMeshProUGUI txtStanding;

	public TextMeshProUGUI txtChangeEmail;
	public TextMeshProUGUI txtMeetingTopic;
	public TextMeshProUGUI txtMeetingOff;
	public TextMeshProUGUI txtMeetingOn;

	//body group
	public TextMeshProUGUI txtBodyGroup1;
	public TextMeshProUGUI txtBodyGroup2;
	public TextMeshProUGUI txtBodyGroup3;
	public TextMeshProUGUI txtBodyGroup4;
	public TextMeshProUGUI txtBodyGroup5;
	public TextMeshProUGUI txtBodyGroup6;
	public TextMeshProUGUI txtBodyGroup7;
	public TextMeshProUGUI txtBodyGroup8;
	public TextMeshProUGUI txtBodyGroup9;

	//de tabs
	public TextMeshProUGUI txtTabRemind;
	public TextMeshProUGUI txtTabRepeat;
	public TextMeshProUGUI txtTabModify;


	public TextMeshProUGUI txtRepeatFavourites; //chb "play favourites after exercises randomize"
	public TextMeshProUGUI txtRepeatGroups;
	public TextMeshProUGUI txtRepeatBody; // part before units combo "play exercises from units:"

	public TextMeshProUGUI txtTabRemindMe; //tab "remind me of breaks"

	//add new symbol favourites
	public TextMeshProUGUI txtUseOwnFavourites; //tab "use your own public favourites"

	/// <summary>
	/// Starting at -1 makes the first Update write every label, as long as the language index is
	/// not itself -1.
	/// </summary>
	int iPrevLanguage = -1;
	// Update is called once per frame
	void Update () {
		if (iPrevLanguage==globals.iSettingsLanguage) {
			return;
		}
		// The index is stored before any label is written, so if a referenced label is unassigned
		// and throws, later frames return early and the labels after it stay unwritten until the
		// language changes again.
		iPrevLanguage=globals.iSettingsLanguage;
		this.txtTiming30.text	=parser.Txt("_30_MIN");
		this.txtTiming45.text	=parser.Txt("_45_MIN");
		this.txtTiming60.text	=parser.Txt("_60_MIN");
		this.txtTiming90.text	=parser.Txt("_90_MIN");
		this.txtTiming120.text	=parser.Txt("_120_MIN");
		this.txtTimingOwn.text	=parser.Txt("_CUSTOMISE");
		this.txtTimingOff.text	=parser.Txt("_TIMING_OFF");

		//programs groups
		this.txtExGroup1.text=parser.Txt("_NECK_AND_SHOULDER");
		this.txtExGroup2.text=parser.Txt("_UPPER_BODY");
		this.txtExGroup3.text=parser.Txt("_LOWER_BACK");
		this.txtExGroup4.text=parser.Txt("_FULL_BODY");
		this.txtExGroup5.text=parser.Txt("_FOREARMS");
		this.txtExGroup6.text=parser.Txt("_EYES");
		this.txtExGroup7.text=parser.Txt("_SPORT");
		this.txtExGroup8.text=parser.Txt("_PILATES");
		this.txtExGroup9.text=parser.Txt("_WARM_UP");
		this.txtExGroup10.text=parser.Txt("_TRAVEL_JOB");
		this.txtExGroup11.text=parser.Txt("_YOUTH");
		this.txtExGroup12.text=parser.Txt("_EQUIPMENT");
		this.txtExGroup13.text=parser.Txt("_BRAIN");
		this.txtExGroup14.text=parser.Txt("_ERGONOMICS");
		this.txtExGroup15.text=parser.Txt("_VOICE_MAINTENANCE");
		this.txtExGroup16.text=parser.Txt("_PHYSICAL WORK");
		
		//body groups
		this.txtBodyGroup1.text=parser.Txt("_NECK");
		this.txtBodyGroup2.text=parser.Txt("_UPPER_BODY");
		this.txtBodyGroup3.text=parser.Txt("_FOREARMS");
		this.txtBodyGroup4.text=parser.Txt("_MIDSECTION");
		this.txtBodyGroup5.text=parser.Txt("_HIPS");
		this.txtBodyGroup6.text=parser.Txt("_LEGS");
		this.txtBodyGroup7.text=parser.Txt("_EYES");
		this.txtBodyGroup8.text=parser.Txt("_VOICE_MAINTENANCE");
		this.txtBodyGroup9.text=parser.Txt("_BRAIN");

		//days of week
		this.txtTiming.text=parser.Txt("_TIME_FRAME");
		this.txtTimingDayMo.text=parser.Txt("_MON");
		this.txtTimingDayTu.text=parser.Txt("_TUE");
		this.txtTimingDayWe.text=parser.Txt("_WED");
		this.txtTimingDayThu.text=parser.Txt("_THU");
		this.txtTimingDayFri.text=parser.Txt("_FRI");
		this.txtTimingDaySat.text=parser.Txt("_SAT");
		this.txtTimingDaySun.text=parser.Txt("_SUN");

		//video encoding
		this.txtEncodingH264.text=parser.Txt("_H264");
		// The VP8 option is a fixed string rather than a parser key, so it reads the same in every
		// language.
		this.txtEncodingVP8.text="VP8";
		this.txtEncodingH265.text=parser.Txt("_H265");

		// The quality caption and its low, medium and high choices each have their own key, unlike
		// the VP8 label above.
		this.txtQuality.text=parser.Txt("_ENCODING_QUALITY");
		this.txtQualityLow.text=parser.Txt("_ENCODING_QUALITY_LOW");
		this.txtQualityMedium.text=parser.Txt("_ENCODING_QUALITY_MEDIUM");
		this.txtQualityHigh.text=parser.Txt("_ENCODING_QUALITY_HIGH");
		

		this.txtMusic.text=parser.Txt("_MUSIC");
		this.txtMusicOn.text=parser.Txt("_MUSIC_ON");
		this.txtMusicOff.text=parser.Txt("_MUSIC_OFF");

		// nofitication sound
		this.txtNotificationSound.text=parser.Txt("_NOTIFICATION_SOUND");
		this.txtNotificationSoundWaves.text=parser.Txt("_NOTIFICATION_SOUND_WAVES");
		this.txtNotificationSoundBirds.text=parser.Txt("_NOTIFICATION_SOUND_BIRDS");
		this.txtNotificationSoundWhistle.text=parser.Txt("_NOTIFICATION_SOUND_WHISTLE");
		this.txtNotificationSoundDefault.text=parser.Txt("_NOTIFICATION_SOUND_DEFAULT");
		this.txtNotificationSoundMute.text=parser.Txt("_NOTIFICATION_SOUND_MUTE");


		//movement
		this.txtSitting.text=parser.Txt("_MOVEMENTS_SITTING");
		this.txtStanding.text=parser.Txt("_MOVEMENTS_STANDING");

		this.txtChangeEmail.text=parser.Txt("_CHANGE_E-MAIL");
		this.txtMeetingTopic.text=parser.Txt("_ACTIVITY_DURING_REMOTE_MEETINGS");
		this.txtMeetingOff.text=parser.Txt("_TEAMS_ZOOM_NOTIFICATIONS_OFF");
		this.txtMeetingOn.text=parser.Txt("_TEAMS_ZOOM_NOTIFICATIONS_ON");

		//settings tabs
		this.txtTabRemind.text=parser.Txt("_SETTINGS_REMINDER");
		this.txtTabRepeat.text=parser.Txt("_SETTINGS_PLAY");
		this.txtTabModify.text=parser.Txt("_SETTINGS_MODIFY");

		//checkboxes
		this.txtRepeatFavourites.text=parser.Txt("_SETTINGS_FAVOURITES_2");		//chb "play favourites after exercises randomize"
		this.txtRepeatGroups.text=parser.Txt("_SETTINGS_EXERCISES");
		this.txtRepeatBody.text=parser.Txt("_SETTINGS_BODY"); // part before units combo "play exercises from units:"
		
		this.txtTabRemindMe.text=parser.Txt("_SETTINGS_REMIND_ME"); //tab "remind me of breaks"

		iPrevLanguage=globals.iSettingsLanguage;
		//add new symbol favourites
		this.txtUseOwnFavourites.text		=	parser.Txt("_USE_YOUR_OWN_FAVOURITES"); //tab "use your own public favourites"

	}
}
