using System.Collections;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using Unity.Services.Core;
using MagneticScrollView;
using System.Collections.Generic;

/// <summary>
/// Builds the scroll list from iPool and rebuilds it when globals.iRandomize changes (after a frame
/// delay) or when the language changes.
/// </summary>
public class playlist : MonoBehaviour
{

	/// <summary>
	/// Exercise ids in display order; id 0 is the intro video.
	/// </summary>
	int[] iPool = new int[50];
	private int iScollItems;

	public Transform Parent;
	public GameObject goTemplate;
	/// <summary>
	/// Filled by pool position, so item i shows iPool[i].
	/// </summary>
	private GameObject[] goListItems = new GameObject[100];

	public MagneticScrollRect scroll;

	int iPoolPos;

	int iPoolSize;

	public int iRandomizePrev=999;
	int iRandomSettingsPrev=999;
	private int iRandomPos = 999;

	public bool bInitDelay;
	private bool bInit;
	private int idelay;

	private int iLanguagePrev;

	private Coroutine autorunCoroutine;

	System.Collections.IEnumerator ModeAutorun()
	{
		// Wait 5 seconds before showing video
		yield return new WaitForSeconds(5f);
		// Cleared before starting, so Update sees no pending schedule to stop.
		autorunCoroutine = null;
		
		Debug.Log("Autorun starting video");

		// Start the selected video (same as clicking the picture)
		StartSelectedVideo();
		
		if (Vplayer != null)
		{
			Vplayer.exPlayClickMany();
		}
	}

	public vplayer Vplayer;

	public GameObject goPlay;
	public GameObject goPrev;
	public GameObject goNext;

	void Start()
	{
		goTemplate.SetActive(false);
	}

	private GameObject AddListItem(int iEx, GameObject goTemplate_, Transform Parent_)
	{
		long lDuration = 0;
		string sDurationText = "";

		GameObject goItem = Instantiate(goTemplate_, Parent_);
		goItem.SetActive(true);

		TextMeshProUGUI TMPLabel = goItem.transform.Find("labNumber").GetComponent<TextMeshProUGUI>();
		TMPLabel.text = iEx.ToString();
		GameObject goNumberLabel=goItem.transform.Find("labNumber").gameObject;

		if (1 == globals.iDebugMode)
		{
			goNumberLabel.SetActive(true); // only in debug
		}
		else
		{
			goNumberLabel.SetActive(false); // only in debug
		}

		// Select the labels from the prefab
		var labName = goItem.transform.Find("labName").GetComponent<TextMeshProUGUI>();
		var labNameError = goItem.transform.Find("labNameError").GetComponent<TextMeshProUGUI>();

		// Id 0 puts its text on the error label and leaves the name label empty.
		if(0==iEx)
		{
			labName.text = "";
			labNameError.text = parser.Txt("EXU_" + iEx);
		}
		else
		{
			labName.text = parser.Txt("EXU_" + iEx);
			labNameError.text = "";
		}

		TextMeshProUGUI txtDuration = goItem.transform.Find("labDuration").GetComponent<TextMeshProUGUI>();

		// Get video duration
		if (globals.VideoDurations.TryGetValue(iEx, out lDuration) && iEx!=0)
		{
			if (txtDuration)
			{
				// Durations are in milliseconds: 125400 gives 125.4 s, shown as "2:05".
				double totalSeconds = lDuration / 1000.0;
				int minutes = (int)(totalSeconds / 60);
				int seconds = (int)(totalSeconds % 60);
				sDurationText = string.Format("{0}:{1:D2}", minutes, seconds);
				txtDuration.text = sDurationText;
			}
		}
		else
		{
			txtDuration.text = "";
			Debug.LogWarning("No duration found for video:" + iEx);
		}
		// picture
		Image img = goItem.transform.Find("image").GetComponent<Image>();
		string sImgName = "";
		if (0 == iEx)
		{
			sImgName = "000";
		}
		else
		{
			sImgName = iEx.ToString();
		}
		img.sprite = Resources.Load("ExImages/" + sImgName, typeof(Sprite)) as Sprite;

		return goItem;
	}

	public void Randomize()
	{
		// add randomness to play list, using pool
		bool isOffline = !ServiceConnectionManager.Instance.IsServiceAvailable;
		// Start offset into the source list; the pool rotates from here and wraps around.
		iRandomPos = globals.iRandomPos;

		// Clear pool
		for (int i = 0; i < 50; i++)
			iPool[i] = 0;
		iPoolSize = 0;

		// Bit 0 of iRandomSettings selects favourites, but only with at least 3 of them.
		if ((globals.iRandomSettings & Constants.RANDOM_FAVOURITES) > 0 && globals.iFavCount >= 3)
		{
			//playlist of favourites
			if (iRandomPos >= globals.iFavCount)
			{
				globals.iRandomPos = 0;
				iRandomPos = 0;
			}
			int iSourcePos = iRandomPos;
			int iPoolHere = 0;
			// One pass over the favourites. Skipped ids shrink the pool: with 5 favourites and
			// offset 3 the order is 3,4,0,1,2.
			for (int iIndex = 0; iPoolHere < globals.iFavCount && iIndex < globals.iFavCount; iIndex++)
			{
				int exercise = globals.iFavourites[iSourcePos];
				if (!isOffline || globals.DownloadCheck(exercise))
				{
					iPool[iPoolHere++] = exercise;
				}
				iSourcePos++;
				if (iSourcePos >= globals.iFavCount)
				{
					iSourcePos = 0;
				}
			}
			iPoolSize = iPoolHere;
			iPoolPos = 0;
		}
		else
		{
			if (globals.iRandomPos >= globals.iRandomPoolSize)
			{
				globals.iRandomPos = 0;
				iRandomPos = 0;
			}
			int iSourcePos = iRandomPos;
			int iPoolHere = 0;
			// At most 30 items; a negative pool size counts as 0.
			int iMaxPoolSize = Math.Min(30, Math.Max(0, globals.iRandomPoolSize));


			for (int iIndex = 0; iPoolHere < iMaxPoolSize && iIndex < globals.iRandomPoolSize; iIndex++) // max 30 items
			{
				int exercise = globals.iRandomPool[iSourcePos];
				if (!isOffline || globals.DownloadCheck(exercise))
				{
					iPool[iPoolHere++] = exercise;
				}
				iSourcePos++;
				if (iSourcePos >= globals.iRandomPoolSize)
				{
					iSourcePos = 0;
				}
			}
			iPoolSize = iPoolHere;
			iPoolPos = 0;
		}



		// Check if we have at least one item, auto add intro if empty
		if (isOffline && iPoolSize == 0)
		{
			iPool[0] = 0; // Add intro video
			iPoolSize = 1;
			iPoolPos=0;
		}
	}

	private void ClearScrollItems()
	{
		// Destroys only the items counted by the last ShowSelected.
		for (int i = 0; i < iScollItems; i++)
		{
			Destroy(goListItems[i]);
		}
		iScollItems = 0;
	}

	private void ShowSelected()
	{
		// Add new items from the pool (start from 0 again)
		int iCount = 0;

		int iExId=0;
		for (int iEx = 0; iEx < iPoolSize; iEx++)
		{
			goListItems[iEx] = AddListItem(iPool[iEx], goTemplate, Parent);
			iExId = iPool[iEx]; // remember last exercise id added
			iCount++;
		}
		iScollItems = iCount; // track the count of items added
		if (iScollItems > 0)
		{
			scroll.StartAutoArranging(); // set scroll view back to the first item
		}

		// iExId is the last id added, so this means the intro is the only item.
		if(0==iExId && 1==iCount)
		{
			// Only intro video, hide play controls
			if(goPlay)
				goPlay.SetActive(false);

			if(goPrev)
				goPrev.SetActive(false);
			
			if(goNext)
				goNext.SetActive(false);
		}
		else
		{
			// Show play controls if more than one video available
			if(goPlay)
				goPlay.SetActive(true);

			if(goPrev)
				goPrev.SetActive(true);
			
			if(goNext)
				goNext.SetActive(true);
		}
	}

	public void StartSelectedVideo()
	{
		// Start the selected video, same as when click on picture
		globals.iSelectedVideo = iPool[scroll.CurrentSelectedIndex];

		scroll.ScrollTo(0); // reset to first item for next time
	}
	private void OnEnable()
	{
		if (bInitDelay)
		{
			// need to wait 2 frames. There is another object in the layout that distorts the layout
			// until it gets its own Awake initialized
			idelay = 2;
		}
		// Reset so that re-enabling while already in state 4 schedules autorun again.
		iProgramStateTracked = -999;
	}

	private int iProgramStateTracked = -999;

	void Update()
	{
		// Reset autorun if user leaves while it is scheduled
		if (globals.iProgramState != (int)globals.eMainState.eTiming && autorunCoroutine != null)
		{
			StopCoroutine(autorunCoroutine);
			autorunCoroutine = null;
		}

		// Handle mode_autorun setting - show video after 5 seconds
		if (1 == globals.iModeAutorun && (int)globals.eMainState.eTiming == globals.iProgramState && iProgramStateTracked != (int)globals.eMainState.eTiming)
		{
			iProgramStateTracked = (int)globals.eMainState.eTiming;
			Debug.Log("playlist: mode_autorun scheduling (entered iProgramState 4)");
			// Cancel any previous schedule if re-entering quickly
			if (autorunCoroutine != null)
			{
				StopCoroutine(autorunCoroutine);
			}
			autorunCoroutine = StartCoroutine(ModeAutorun());
		}
		else if (globals.iProgramState != (int)globals.eMainState.eTiming)
		{
			iProgramStateTracked = globals.iProgramState;
		}

		// Frame countdown; the list is rebuilt on the frame it reaches zero.
		if (idelay > 0)
		{
			idelay--;
			if (idelay == 0)
			{
				Debug.Log("Playlist redraw");
				ClearScrollItems();
				iRandomizePrev = globals.iRandomize;
				Randomize();
				ShowSelected();
			}
		}
		if (globals.iRandomize != iRandomizePrev)
		{
			// Each new change restarts the five-frame wait before the rebuild.
			idelay = 5;
			iRandomizePrev = globals.iRandomize;
		}

		// force redraw if language changes
		if (iLanguagePrev != globals.iSettingsLanguage)
		{
			iLanguagePrev = globals.iSettingsLanguage;
			ClearScrollItems();
			Randomize();
			ShowSelected();
		}
	}
}
