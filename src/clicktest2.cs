/*
 * Keeps a body figure in step with a set of region toggles on the settings screen; each region is
 * drawn by a grey and a red GameObject. The click* toggle callbacks make the red object active and
 * the grey one inactive when their toggle is on, and the reverse when it is off. Clicks on the
 * figure go through Update, which raycasts from the mouse into 3D colliders and hands the hit
 * object to checkClick. checkClick selects a clicked grey region or clears a clicked red one, but
 * never clears the last selected region.
 */
using UnityEngine;
using UnityEngine.UI;

public class clicktest2 : MonoBehaviour
{
    public GameObject goSections;
    public GameObject goBody;
    public Camera screenCamera;
    public RawImage map;
    /// <summary>
    /// A grey object shows an unselected region and a red object a selected one; the code keeps one
    /// of each pair active. Raycasts must hit these objects directly, so each one needs a collider
    /// to be clickable.
    /// </summary>
    public GameObject bodypart_aivot_grey;
    public GameObject bodypart_silmat_grey;
    public GameObject bodypart_kasvot_grey;
    public GameObject bodypart_suu_grey;
    public GameObject bodypart_niska_grey;
    public GameObject bodypart_hartiat_grey;
    public GameObject bodypart_kasi_vasen_grey;
    public GameObject bodypart_kasi_oikea_grey;
    public GameObject bodypart_vatsa_grey;
    public GameObject bodypart_lantio_grey;
    public GameObject bodypart_jalat_grey;
    public GameObject bodypart_aivot_red;
    public GameObject bodypart_silmat_red;
    public GameObject bodypart_kasvot_red;
    public GameObject bodypart_suu_red;
    public GameObject bodypart_niska_red;
    public GameObject bodypart_hartiat_red;
    public GameObject bodypart_kasi_vasen_red;
    public GameObject bodypart_kasi_oikea_red;
    public GameObject bodypart_vatsa_red;
    public GameObject bodypart_lantio_red;
    public GameObject bodypart_jalat_red;
    public Toggle tgl_std_aivot;
    public Toggle tgl_std_silmat;
    public Toggle tgl_std_kasvot;
    public Toggle tgl_std_suu;
    public Toggle tgl_std_niska;
    public Toggle tgl_std_hartiat;
    public Toggle tgl_std_kasi;
    public Toggle tgl_std_vatsa;
    public Toggle tgl_std_lantio;
    public Toggle tgl_std_jalat;

    public Toggle tgl_mob_aivot;
    public Toggle tgl_mob_silmat;
    public Toggle tgl_mob_kasvot;
    public Toggle tgl_mob_suu;
    public Toggle tgl_mob_niska;
    public Toggle tgl_mob_hartiat;
    public Toggle tgl_mob_kasi;
    public Toggle tgl_mob_vatsa;
    public Toggle tgl_mob_lantio;
    public Toggle tgl_mob_jalat;


    /// <summary>
    /// The working toggle set that every other method reads. Start fills it from the tgl_std_*
    /// fields, so it is null until Start has run.
    /// </summary>
    private Toggle tgl_aivot; 
    private Toggle tgl_silmat; 
    private Toggle tgl_kasvot; 
    private Toggle tgl_suu; 
    private Toggle tgl_niska; 
    private Toggle tgl_hartiat; 
    private Toggle tgl_kasi;
    private Toggle tgl_vatsa;
    private Toggle tgl_lantio;
    private Toggle tgl_jalat;
    /// <summary>
    /// checkClick sets this when a click changes a region, and Update clears it once the left
    /// button is released. While it is set, Update ignores the held button, so dragging across the
    /// figure cannot change several regions in one press.
    /// </summary>
    private bool bNeedReset;
    void Start()
    {
        tgl_aivot= tgl_std_aivot;
        tgl_silmat= tgl_std_silmat;
        tgl_kasvot= tgl_std_kasvot;
        tgl_suu= tgl_std_suu;
        tgl_niska = tgl_std_niska;
        tgl_hartiat = tgl_std_hartiat;
        tgl_kasi = tgl_std_kasi;
        tgl_vatsa = tgl_std_vatsa;
        tgl_lantio = tgl_std_lantio;
        tgl_jalat = tgl_std_jalat;
    }
    /// <summary>
    /// Counts how many of nine toggles are on, giving 0 to 9. tgl_kasvot is not counted, because
    /// face clicks in checkClick drive tgl_silmat instead.
    /// </summary>
    private int GetSelectedCount()
    {
        int iRet = 0;
        if(tgl_aivot.isOn) iRet++;
        if(tgl_silmat.isOn) iRet++;
        if(tgl_suu.isOn) iRet++;
        if(tgl_niska.isOn) iRet++;
        if(tgl_hartiat.isOn)  iRet++;
        if(tgl_kasi.isOn)  iRet++;
        if(tgl_vatsa.isOn) iRet++;
        if(tgl_lantio.isOn)  iRet++;
        if(tgl_jalat.isOn)  iRet++;

        return iRet;
    }

    /// <summary>
    /// Eyes and face change together: both turn red when tgl_silmat is on and both turn grey when
    /// it is off.
    /// </summary>
    public void clickSilmat()
    {
        if(tgl_silmat.isOn)
        {
            bodypart_silmat_grey.SetActive(false);
            bodypart_kasvot_grey.SetActive(false);
            bodypart_silmat_red.SetActive(true);
            bodypart_kasvot_red.SetActive(true);
        }
        else
        {
            bodypart_silmat_grey.SetActive(true);
            bodypart_kasvot_grey.SetActive(true);
            bodypart_silmat_red.SetActive(false);
            bodypart_kasvot_red.SetActive(false);
        }
    }
    /// <summary>
    /// Like the other click* methods, this only mirrors the toggle's current state onto its
    /// grey/red pair and never changes the toggle.
    /// </summary>
    public void clickAanenhuolto()
    {
        if(tgl_suu.isOn)
        {
            bodypart_suu_grey.SetActive(false);
            bodypart_suu_red.SetActive(true);
        }
        else
        {
            bodypart_suu_grey.SetActive(true);
            bodypart_suu_red.SetActive(false);
        }
    }
    public void clickKeskivartalo()
    {
        if(tgl_vatsa.isOn)
        {
            bodypart_vatsa_grey.SetActive(false);
            bodypart_vatsa_red.SetActive(true);
        }
        else
        {
            bodypart_vatsa_grey.SetActive(true);
            bodypart_vatsa_red.SetActive(false);
        }
    }
    public void clickMindfulness()
    {
        if(tgl_aivot.isOn)
        {
            bodypart_aivot_grey.SetActive(false);
            bodypart_aivot_red.SetActive(true);
        }
        else
        {
            bodypart_aivot_grey.SetActive(true);
            bodypart_aivot_red.SetActive(false);
        }
    }
    public void clickLantio()
    {
        if(tgl_lantio.isOn)
        {
            bodypart_lantio_grey.SetActive(false);
            bodypart_lantio_red.SetActive(true);
        }
        else
        {
            bodypart_lantio_grey.SetActive(true);
            bodypart_lantio_red.SetActive(false);
        }
    }
    public void clickNiskahartiaseutu()
    {
        if(tgl_niska.isOn)
        {
            bodypart_niska_grey.SetActive(false);
            bodypart_niska_red.SetActive(true);
        }
        else
        {
            bodypart_niska_grey.SetActive(true);
            bodypart_niska_red.SetActive(false);
        }
    }
    public void clickYlavartalo()
    {
        if(tgl_hartiat.isOn)
        {
            bodypart_hartiat_grey.SetActive(false);
            bodypart_hartiat_red.SetActive(true);
        }
        else
        {
            bodypart_hartiat_grey.SetActive(true);
            bodypart_hartiat_red.SetActive(false);
        }
    }
    /// <summary>
    /// Both arms share tgl_kasi, so the left and right arm always switch together.
    /// </summary>
    public void clickKyynarvarret()
    {
        if(tgl_kasi.isOn)
        {
            bodypart_kasi_vasen_grey.SetActive(false);
            bodypart_kasi_vasen_red.SetActive(true);
            bodypart_kasi_oikea_grey.SetActive(false);
            bodypart_kasi_oikea_red.SetActive(true);
        }
        else
        {
            bodypart_kasi_vasen_grey.SetActive(true);
            bodypart_kasi_vasen_red.SetActive(false);
            bodypart_kasi_oikea_grey.SetActive(true);
            bodypart_kasi_oikea_red.SetActive(false);
        }
    }
    public void clickJalat()
    {
        if(tgl_jalat.isOn)
        {
            bodypart_jalat_grey.SetActive(false);
            bodypart_jalat_red.SetActive(true);
        }
        else
        {
            bodypart_jalat_grey.SetActive(true);
            bodypart_jalat_red.SetActive(false);
        }
    }

    /// <summary>
    /// Works in two passes over a single hit object. The first pass turns a clicked grey region red
    /// and switches its toggle on. The second pass turns a clicked red region grey and switches its
    /// toggle off. Between the passes, a count of exactly 1 ends the call.
    /// </summary>
    private void checkClick(GameObject goTarget)
    {
        if(bodypart_aivot_grey == goTarget)
        {
            bodypart_aivot_grey.SetActive(false);
            bodypart_aivot_red.SetActive(true);
            tgl_aivot.isOn= true;
            bNeedReset= true;
        }
        if(bodypart_silmat_grey == goTarget)
        {
            bodypart_silmat_grey.SetActive(false);
            bodypart_silmat_red.SetActive(true);
            tgl_silmat.isOn= true;
            bNeedReset= true;
        }
        // The face maps to tgl_silmat, the eyes' toggle, but only the face objects change here.
        if(bodypart_kasvot_grey == goTarget)
        {
            bodypart_kasvot_grey.SetActive(false);
            bodypart_kasvot_red.SetActive(true);
            tgl_silmat.isOn= true;
            bNeedReset= true;
        }
        if(bodypart_suu_grey == goTarget)
        {
            bodypart_suu_grey.SetActive(false);
            bodypart_suu_red.SetActive(true);
            tgl_suu.isOn= true;
            bNeedReset= true;
        }
        if(bodypart_niska_grey == goTarget)
        {
            bodypart_niska_grey.SetActive(false);
            bodypart_niska_red.SetActive(true);
            tgl_niska.isOn= true;
            bNeedReset= true;
        }
        if(bodypart_hartiat_grey == goTarget)
        {
            bodypart_hartiat_grey.SetActive(false);
            bodypart_hartiat_red.SetActive(true);
            tgl_hartiat.isOn= true;
            bNeedReset= true;
        }
        // Hitting either arm selects both arms.
        if(bodypart_kasi_vasen_grey == goTarget || bodypart_kasi_oikea_grey == goTarget)
        {
            bodypart_kasi_vasen_grey.SetActive(false);
            bodypart_kasi_vasen_red.SetActive(true);
            bodypart_kasi_oikea_grey.SetActive(false);
            bodypart_kasi_oikea_red.SetActive(true);
            tgl_kasi.isOn= true;
            bNeedReset= true;
        }
        if(bodypart_vatsa_grey == goTarget)
        {
            bodypart_vatsa_grey.SetActive(false);
            bodypart_vatsa_red.SetActive(true);
            tgl_vatsa.isOn= true;
            bNeedReset= true;
        }
        if(bodypart_lantio_grey == goTarget)
        {
            bodypart_lantio_grey.SetActive(false);
            bodypart_lantio_red.SetActive(true);
            tgl_lantio.isOn= true;
            bNeedReset= true;
        }
        if(bodypart_jalat_grey == goTarget)
        {
            bodypart_jalat_grey.SetActive(false);
            bodypart_jalat_red.SetActive(true);
            tgl_jalat.isOn= true;
            bNeedReset= true;
        }

        // With only jalat selected, clicking red jalat matches nothing in the first pass and the
        // count is 1, so nothing changes. With niska and jalat selected, clicking red niska gets
        // past this check and turns niska off. Clicking a grey region when none is selected makes
        // the count 1 and stops here.
        if(GetSelectedCount()==1)
        {//no need to go further, this is last item
            return;
        }

        // Reached only with two or more regions selected. Each block below clears just the region
        // whose red object was hit.
        if(bodypart_aivot_red == goTarget)
        {
            bodypart_aivot_red.SetActive(false);
            bodypart_aivot_grey.SetActive(true);
            tgl_aivot.isOn= false;
            bNeedReset= true;
        }
        if(bodypart_silmat_red == goTarget)
        {
            bodypart_silmat_red.SetActive(false);
            bodypart_silmat_grey.SetActive(true);
            tgl_silmat.isOn= false;
            bNeedReset= true;
        }
        if(bodypart_kasvot_red == goTarget)
        {
            bodypart_kasvot_red.SetActive(false);
            bodypart_kasvot_grey.SetActive(true);
            tgl_silmat.isOn= false;
            bNeedReset= true;
        }
        if(bodypart_suu_red == goTarget)
        {
            bodypart_suu_red.SetActive(false);
            bodypart_suu_grey.SetActive(true);
            tgl_suu.isOn= false;
            bNeedReset= true;
        }
        if(bodypart_niska_red == goTarget)
        {
            bodypart_niska_red.SetActive(false);
            bodypart_niska_grey.SetActive(true);
            tgl_niska.isOn= false;
            bNeedReset= true;
        }
        if(bodypart_hartiat_red == goTarget)
        {
            bodypart_hartiat_red.SetActive(false);
            bodypart_hartiat_grey.SetActive(true);
            tgl_hartiat.isOn= false;
            bNeedReset= true;
        }
        // Clearing either arm clears both arms.
        if(bodypart_kasi_vasen_red == goTarget || bodypart_kasi_oikea_red == goTarget)
        {
            bodypart_kasi_vasen_red.SetActive(false);
            bodypart_kasi_vasen_grey.SetActive(true);
            bodypart_kasi_oikea_red.SetActive(false);
            bodypart_kasi_oikea_grey.SetActive(true);
            tgl_kasi.isOn= false;
            bNeedReset= true;
        }
        if(bodypart_vatsa_red == goTarget)
        {
            bodypart_vatsa_red.SetActive(false);
            bodypart_vatsa_grey.SetActive(true);
            tgl_vatsa.isOn= false;
            bNeedReset= true;
        }
        if(bodypart_lantio_red == goTarget)
        {
            bodypart_lantio_red.SetActive(false);
            bodypart_lantio_grey.SetActive(true);
            tgl_lantio.isOn= false;
            bNeedReset= true;
        }
        if(bodypart_jalat_red == goTarget)
        {
            bodypart_jalat_red.SetActive(false);
            bodypart_jalat_grey.SetActive(true);
            tgl_jalat.isOn= false;
            bNeedReset= true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Clicks are only read on the settings screen and while the figure is shown.
        if (globals.iProgramState != (int)globals.eMainState.eSettings) return;
        // activeSelf checks only goBody's own flag, not whether its parents are active.
        if (!goBody.activeSelf) { return; }

        if (Input.GetMouseButton(0))
        {
            if (bNeedReset) return; //we should release mlb before choosing another part of the body
            
            // The ray starts at the mouse position and goes through Camera.main, the camera tagged
            // MainCamera.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

            Debug.Log("ray:"+ray);
            RaycastHit hit;
            // If the ray hits nothing, or hits an object checkClick does not match, bNeedReset
            // stays false, so later frames of the same press keep raycasting.
            if (Physics.Raycast(ray, out hit))
            {
                Debug.Log("HIT:"+hit.transform.name);
                if (Input.GetMouseButton(0))
                {
                    checkClick(hit.transform.gameObject);
                }
            }
        }
        else
        {
           // Releasing the button re-arms clicking for the next press.
           bNeedReset= false;
        }
    }
}
