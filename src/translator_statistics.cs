/*
 * Writes the statistics screen's captions from parser.Txt keys in Update. These cover the table
 * headings, the time-frame scale choices, the search and date-range captions, and the personal,
 * company, users and department headings.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.Video;

using SimpleSQL;


public class translator_statistics : MonoBehaviour {
	public Text txtTitleDays;
	public Text txtTitleExCount;
	public Text txtTitleAvg;
	public Text txtScaleCap;
	public Text txtScale7d;
	public Text txtScale30d;
	public Text txtScale6m;
	public Text txtScale12m;
	public Text txtSearchButton;
	public Text txtCaptionBegin;
	public Text txtCaptionEnd;

	public Text txtHrCaptionPersonal;
	public Text txtHrCaptionCompany;
	public Text txtHrCaptionUsers;

	public Text txtHrCaptionDepartment;
	public Text txtSelectDepartment;
	public Text txtBtnChangeDepartment;

	int iPrevLanguage=-1;
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// iPrevLanguage starts at -1 and is not assigned in this class, so this check only skips
		// frames while globals.iSettingsLanguage is -1.
		if (iPrevLanguage==globals.iSettingsLanguage) {
			return;
		}
		// All seventeen Text fields must be assigned; a null one throws and stops the captions
		// after it from being written in that frame.
		this.txtScaleCap.text	=	parser.Txt("_TIME_FRAME");

		this.txtTitleDays.text	=	parser.Txt("_DAYS");
		this.txtTitleExCount.text=	parser.Txt("_TOTAL");
		this.txtTitleAvg.text	=	parser.Txt("_AVERAGE");
	
		this.txtScale7d.text	=	parser.Txt("_7_DAYS");
		this.txtScale30d.text	=	parser.Txt("_30_DAYS");
		this.txtScale6m.text	=	parser.Txt("_6_MONTHS");
		this.txtScale12m.text	=	parser.Txt("_12_MONTHS");
	
		this.txtSearchButton.text=	parser.Txt("_SEARCH");
		
		this.txtCaptionBegin.text		=	parser.Txt("_FROM");
		this.txtCaptionEnd.text		=	parser.Txt("_TO");

		this.txtHrCaptionPersonal.text=	parser.Txt("_PERSONAL");
		this.txtHrCaptionCompany.text=	parser.Txt("_OUR_COMPANY");
		this.txtHrCaptionUsers.text	=	parser.Txt("_USERS");

		this.txtHrCaptionDepartment.text=	parser.Txt("_DEPARTMENT");
		this.txtSelectDepartment.text=	parser.Txt("_SELECT_DEPARTMENT");
		this.txtBtnChangeDepartment.text=	parser.Txt("_CHANGE_DEPARTMENT");
	}
}
