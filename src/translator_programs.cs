/*
 * Sets the two tab captions and the sixteen exercise-group labels from parser.Txt keys in Update.
 * It returns early only when globals.iSettingsLanguage equals iPrevLanguage, which starts at -1
 * and is not reassigned here. tabGroupsP and tabFavouritesP are optional mirrors of the two tab
 * captions.
 */
using UnityEngine;

using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;

using UnityEngine.Video;

using SimpleSQL;

public class translator_programs : MonoBehaviour {
	public Text exGroup1;
	public Text exGroup2;
	public Text exGroup3;
	public Text exGroup4;
	public Text exGroup5;
	public Text exGroup6;
	public Text exGroup7;
	public Text exGroup8;
	public Text exGroup9;
	public Text exGroup10;
	public Text exGroup11;
	public Text exGroup12;
	public Text exGroup13;
	public Text exGroup14;
	public Text exGroup15;
	public Text exGroup16;

	public Text tabGroups;
	public Text tabFavourites;

	public Text tabGroupsP;
	public Text tabFavouritesP;


	int iPrevLanguage=-1;
	// Update is called once per frame
	void Update () {
		if (iPrevLanguage==globals.iSettingsLanguage) {
			return;
		}
		this.tabGroups.text=parser.Txt("_GROUPS");
		this.tabFavourites.text=parser.Txt("_FAVOURITES");
		//programs groups
		this.exGroup1.text=parser.Txt("_NECK_AND_SHOULDER");
		this.exGroup2.text=parser.Txt("_UPPER_BODY");
		this.exGroup3.text=parser.Txt("_LOWER_BACK");
		this.exGroup4.text=parser.Txt("_FULL_BODY");
		this.exGroup5.text=parser.Txt("_FOREARMS");
		this.exGroup6.text=parser.Txt("_EYES");
		this.exGroup7.text=parser.Txt("_SPORT");
		this.exGroup8.text=parser.Txt("_PILATES");
		this.exGroup9.text=parser.Txt("_WARM_UP");
		this.exGroup10.text=parser.Txt("_TRAVEL_JOB");
		this.exGroup11.text=parser.Txt("_YOUTH");
		this.exGroup12.text=parser.Txt("_EQUIPMENT");
		this.exGroup13.text=parser.Txt("_BRAIN");
		this.exGroup14.text=parser.Txt("_ERGONOMICS");
		this.exGroup15.text=parser.Txt("_VOICE_MAINTENANCE");
		this.exGroup16.text=parser.Txt("_PHYSICAL WORK");

		// Unity's object truth test skips a mirror that is unassigned or destroyed; the mirrors
		// copy the captions set above rather than looking them up again, so these copies must stay
		// after those assignments.
		if (tabGroupsP) {
			this.tabGroupsP.text=this.tabGroups.text;
		}
		if (tabFavouritesP) {
			this.tabFavouritesP.text=this.tabFavourites.text;
		}
	}
}
