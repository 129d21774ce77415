/*
 * Binds the goal settings panel to globals. Awake wires each toggle to set globals.iGoal and each
 * input field to parse its target. Both paths mark settings for saving and increment
 * globals.iCalculateGoal, which GoalProgress.Update watches in order to recount. Update pushes the
 * stored values back into the controls whenever globals.bDbLoad changes, using
 * SetIsOnWithoutNotify so that the toggles do not call SetGoal during loading.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class goals : MonoBehaviour

{
    public TMP_InputField txtGoalDay;
    public TMP_InputField txtGoalWeek;
    public TMP_InputField txtGoalMonth;
    public Toggle tglDay;
    public Toggle tglWeek;
    public Toggle tglMonth;
    public Toggle tglNo;
    int bDbLoad;
    /// <summary>
    /// Switching the toggle on fires the listener added in Awake, which calls SetGoal.
    /// </summary>
    public void SetGoalDay()
    {
        tglDay.isOn = true;
    }
    public void SetGoalWeek()
    {
        tglWeek.isOn = true;
    }
    public void SetGoalMonth()
    {
        tglMonth.isOn = true;
    }

    private void SetGoal(globals.Goal g)
    {
        globals.iGoal = g;
        globals.bSettingsNeedSave = true;
        globals.iCalculateGoal++;
    }

    /// <summary>
    /// Parsed values are capped at 999, and text that fails to parse becomes 1; zero and negative
    /// values pass through unchanged. For example, 1500 gives 999, 12 gives 12, abc gives 1 and -3
    /// gives -3.
    /// </summary>
    private int ParseGoalAmount(string strInput)//globals.iGoalDay, globals.iGoalWeek, globals.iGoalMonth
    {
        int result = 0;
        if (Int32.TryParse(strInput, out result) == true)
        {
          if (result> 999)
          {
            result= 999;
          }
        }
        else
        {
            result = 1;
        }
            
        globals.bSettingsNeedSave = true;
        globals.iCalculateGoal++;

        Debug.Log("ParseGoalAmount:" + strInput);

        return result;
    }

    private void Awake()
    {
        // Only the toggle that switches on calls SetGoal, so the toggle being switched off does
        // not overwrite the goal.
        tglDay.onValueChanged.AddListener(isOn => { if (isOn) SetGoal(globals.Goal.GOAL_DAY); });
        tglWeek.onValueChanged.AddListener(isOn => { if (isOn) SetGoal(globals.Goal.GOAL_WEEK); });
        tglMonth.onValueChanged.AddListener(isOn => { if (isOn) SetGoal(globals.Goal.GOAL_MONTH); });
        tglNo.onValueChanged.AddListener(isOn => { if (isOn) SetGoal(globals.Goal.GOAL_NO); });

        txtGoalDay.onValueChanged.AddListener(s => { globals.iGoalDay = ParseGoalAmount(s); });
        txtGoalWeek.onValueChanged.AddListener(s => { globals.iGoalWeek = ParseGoalAmount(s); });
        txtGoalMonth.onValueChanged.AddListener(s => { globals.iGoalMonth = ParseGoalAmount(s); });  
    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // bDbLoad starts at 0, so the controls refresh once globals.bDbLoad holds any other value,
        // and again after each later change.
        if (globals.bDbLoad != bDbLoad)
        {
            bDbLoad = globals.bDbLoad;
            tglDay.SetIsOnWithoutNotify (globals.iGoal == globals.Goal.GOAL_DAY);
            tglWeek.SetIsOnWithoutNotify(globals.iGoal == globals.Goal.GOAL_WEEK);
            tglMonth.SetIsOnWithoutNotify(globals.iGoal == globals.Goal.GOAL_MONTH);

            txtGoalDay.text = globals.iGoalDay.ToString();
            txtGoalWeek.text = globals.iGoalWeek.ToString();
            txtGoalMonth.text = globals.iGoalMonth.ToString();

            // The switch repeats the three toggles above and also covers tglNo.
            switch (globals.iGoal)
            {
                case globals.Goal.GOAL_DAY:
                    tglDay.SetIsOnWithoutNotify(true);
                break;
                case globals.Goal.GOAL_WEEK:
                    tglWeek.SetIsOnWithoutNotify(true);
                break;
                case globals.Goal.GOAL_MONTH:
                    tglMonth.SetIsOnWithoutNotify(true);
                break;
                case globals.Goal.GOAL_NO:
                    tglNo.SetIsOnWithoutNotify(true);
                break;
                default:
                break;
            }
        }
    }
}
