using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DownloadAll : MonoBehaviour
{
    List<int> DownloadPool = new List<int>(); 
    bool bDownloadAllCancel = false;

    public downloader dnlr; //2.5.0: Temporary

    public bool isDownloading(int iEx)
    {
        return DownloadPool.Contains(iEx);
    }
    //Add all not downloaded exs to DownloadPool
    public void DownloadGroup()
    {
        int i;
        int iEx = 0;
        // Scans positions 0 to 50. Position 0 never matches in GetExNumber, which counts from 1,
        // so it returns 0 and is skipped.
        for (i = 0; i < 51; i++)
        {
            iEx = GetExNumber(globals.iSelectedGroup, i);
            // 0 and 1999 are skipped. Because 0 is skipped here, the break below is never reached.
            if (1999 == iEx || 0 == iEx )
            {
                //Numbers 1999 used for alternative calculations
                continue;
            }

            if (globals.DownloadCheck(iEx))
            {
                continue;
            }
            if (0 == iEx)
            {
                break;
            }
            if (false == DownloadPool.Contains(iEx))
            {
                DownloadPool.Add(iEx);
                globals.bDownloadAll = true;
            }
        }
        globals.iExIconChanges++;
    }

    // This gets called everytime there is a need to check download status for an ex
    //iGropu = 1 or 2.. mostly called using globals.iSelectedGroup 
    //iEx is "sequenced" ex number in the selected group
    //return ABS ex number (e.g. 10002) 
    public int GetExNumber(int iGroup, int iEx)
    {
        int i = 1;
        int iCount = 1;
        int iReturn = 0;
        for(i=1;i< 50; i++)
        {
            // Scans group slots 1 to 49 and counts only exercises the release schedule allows. A 0
            // or 1999 at any slot ends the scan and is returned as is.
            iReturn = globals.GetExNumberSub(iGroup, i); //No release schedule support inside
            if (0 == iReturn || 1999 == iReturn )
            {
                return (iReturn);
            }
            if (true == globals.CheckReleaseSchedule(iReturn))
            {
                if (iCount == iEx)
                {
                    return (iReturn);
                }
                iCount++;
            }
        }
        return 0;
    }

    IEnumerator DownloadAllCo()
    {
        Debug.Log("DownloadAllCo");
        while (true)
        {
            yield return new WaitForSeconds(0.25f);
            if (true == globals.bDownloadAll)
            {
                Debug.Log("bDownloadAll");
                // Downloads one at a time. Each file waits until doDownload or doDownloadI leaves
                // status 0. By index, so exercises that DownloadGroup adds meanwhile are fetched too.
                for (int n = 0; n < DownloadPool.Count; n++)
                {
                    int i = DownloadPool[n];
                    Debug.Log("bDownloadAll"+i.ToString());
                    dnlr.doDownload(i.ToString(),false);
                    while(0 == globals.iDownloadStatus)
                    {
                        yield return new WaitForSeconds(0.25f);
                    }
                    globals.iExIconChanges++;
                    if (false == globals.bDownloadAll)
                    {
                        //user has exit download site
                        break;
                    }
                }
                // The pool is emptied even after a cancel. Remaining exercises must be queued
                // again by DownloadGroup.
                DownloadPool.Clear();
                globals.bDownloadAll = false;                
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(DownloadAllCo());
    }

    // Update is called once per frame
    void Update()
    {

    }
}
