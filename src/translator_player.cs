/*
 * Rewrites the player's tooltip labels from parser.Txt keys in Update. The frame is skipped only
 * while globals.iSettingsLanguage equals iPrevLanguage, which starts at -1 and is not assigned in
 * this class.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;

using UnityEngine.Video;

using SimpleSQL;

public class translator_player : MonoBehaviour {
	int iPrevLanguage = -1;
	public Text txtTooltipPlay;
	public Text txtTooltipStop;
	public Text txtTooltipPause;
	public Text txtTooltipReplay;
	public Text txtTooltipSubtitles;
	public Text txtTooltipMute;
	public Text txtTooltipFavourites;

	public Toggle tglSubtitles;
	public Toggle tglMute;
	public Toggle tglFavourites;


	// Update is called once per frame
	void Update () {
		if (iPrevLanguage==globals.iSettingsLanguage) {
			return;
		}
		this.txtTooltipPlay.text=parser.Txt("_PLAY");
		this.txtTooltipStop.text=parser.Txt("_STOP2");
		this.txtTooltipPause.text=parser.Txt("_PAUSE");
		this.txtTooltipReplay.text=parser.Txt("_REPLAY");

		// The subtitle, mute and favourites tooltips follow their toggles' isOn at the moment of
		// the pass, so a toggle flipped afterwards keeps its old tooltip until the labels are
		// written again.
		if (tglSubtitles.isOn==false) {
			this.txtTooltipSubtitles.text=parser.Txt("_SUBTITLES_OFF");
		} else {
			this.txtTooltipSubtitles.text=parser.Txt("_SUBTITLES_ON");
		}

		if (tglMute.isOn) {
			this.txtTooltipMute.text = parser.Txt("_MUTE");
		} else {
			this.txtTooltipMute.text = parser.Txt("_SOUND_ON");
		}

		if (tglFavourites.isOn==false) {
			this.txtTooltipFavourites.text=parser.Txt("_REMOVE_FROM_FAVOURITES");
		} else {
			this.txtTooltipFavourites.text=parser.Txt("_ADD_TO_FAVOURITES");
		}
	}
}
