/*
 * Shows how far the player is toward the chosen day, week or month goal. TimeRanges turns
 * globals.iGoal into a Unix-second window that runs from the start of the current day,
 * Monday-based week or month up to now. CalculateGoalProgress asks db.QueryCount for the count in
 * that window and turns it into a percent of the matching target in globals. CountGoalState writes
 * the labels and globals.bGoalReached, then AnimateProgressTo sweeps the slider in a coroutine
 * from globals.fGoalStateBeforeSet to the new percent. A recount runs on OnEnable and whenever
 * globals.iCalculateGoal differs from the copy held here.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// Inclusive range in Unix seconds. "Now" means ≤ specified time.
public static class TimeRanges
{
    /// <summary>
    /// Each start is built from now's own date and offset, so the window follows local calendar
    /// time, and the end is always now. For example, a Wednesday at 15:30 with GOAL_WEEK gives
    /// Monday 00:00 of that week up to Wednesday 15:30. Any other goal value, GOAL_NO included,
    /// starts at the Unix epoch.
    /// </summary>
    public static (long fromUnixSeconds, long toUnixSeconds) GetRangeUnixSeconds(
        globals.Goal goal,
        DateTimeOffset? nowOpt = null)
    {
        var now = nowOpt ?? DateTimeOffset.Now;
        
        DateTimeOffset from = goal switch
        {
            globals.Goal.GOAL_DAY => new DateTimeOffset(now.Year, now.Month, now.Day, 0, 0, 0, now.Offset), // start of day (local)
            globals.Goal.GOAL_WEEK => StartOfWeek(now, DayOfWeek.Monday),                                     // Monday as week start
            globals.Goal.GOAL_MONTH => new DateTimeOffset(now.Year, now.Month, 1, 0, 0, 0, now.Offset),        // first day of month
            _ => DateTimeOffset.FromUnixTimeSeconds(0).ToOffset(now.Offset)                                    // fallback: epoch
        };

        // For DAY: from start of THIS day
        var to = now; // inclusive up to now
        return (from.ToUnixTimeSeconds(), to.ToUnixTimeSeconds());
    }

    private static DateTimeOffset StartOfWeek(DateTimeOffset dt, DayOfWeek startOfWeek)
    {
        // Adding 7 keeps the left operand non-negative, so % never yields a negative day count.
        // With Monday as the start, Wednesday (3) gives (7+3-1)%7 = 2 days back, Sunday (0) gives
        // 6 and Monday gives 0; the time of day is dropped, so the result is midnight.
        int diff = (7 + (int)dt.DayOfWeek - (int)startOfWeek) % 7;
        var start = new DateTimeOffset(dt.Year, dt.Month, dt.Day, 0, 0, 0, dt.Offset);
        return start.AddDays(-diff);
    }
}


public class GoalProgress : MonoBehaviour
{
    public dbUser db;
    public TMP_Text labGoal;
    public TMP_Text labGoalBig;
    public TMP_Text labGoalPercentage;
    public TMP_Text labGoalComplete;
     
    public Slider ProgressSlider;
    public GameObject GoProgress;
    /// <summary>
    /// Starts at 999, so the first Update sees a difference and recounts unless
    /// globals.iCalculateGoal already holds 999.
    /// </summary>
    int iCalculateGoal = 999;

    [SerializeField] float animDuration = 0.6f;           // seconds to animate
    [SerializeField] bool useUnscaledTime = true;         // true if Time.timeScale can be 0
    [SerializeField] AnimationCurve ease = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public float fDelay = 1f;
    private Coroutine sliderAnim;

    public GoalProgress() { }

    /// <summary>
    /// Exactly 100 percent draws from 12 achievement texts and any other value from 11
    /// overachievement texts. Random.Range with ints excludes its upper bound, so r runs 1..12 or
    /// 1..11 and is appended to the key, e.g. _ENDTEXT_ACHIEVEMENT_ followed by 7.
    /// </summary>
    private string GetAchievementText(int iPercentage)
    {
        int achievementCount = 0;
        string text = "";
        if (iPercentage == 100)
        {
            text = "_ENDTEXT_ACHIEVEMENT_";
            achievementCount = 12;
        }
        else
        {
            text = "_ENDTEXT_OVERACHIEVEMENT_";
            achievementCount = 11;
        }
        int r = UnityEngine.Random.Range(1, achievementCount + 1);
        return parser.Txt(text + r.ToString());
    }

    /// <summary>
    /// Sets the slider to a 0..100 float range, places it at the stored pre-goal value and starts a
    /// new sweep. Any running sweep is stopped first, so two coroutines never write the slider at
    /// the same time.
    /// </summary>
    void AnimateProgressTo(int targetPercent)
    {
        // Optional: snap text off until sweep done
        if (animDuration > 0.1f && labGoal)
        {
            labGoal.gameObject.SetActive(false);
        }

        if (ProgressSlider == null)
        {
            return;
        }

        // Setup range
        ProgressSlider.minValue = 0f;
        ProgressSlider.maxValue = 100f;
        ProgressSlider.wholeNumbers = false; // float animation

        // Clamping keeps the label from reading above 100%, e.g. a target of 130 becomes 100.
        float target = Mathf.Clamp(targetPercent, 0, 100);

        // Start from the state stored before the goal was set
        ProgressSlider.value = globals.fGoalStateBeforeSet;
        Debug.Log("fGoalStateBeforeSet:" + globals.fGoalStateBeforeSet);

        // Kick sweep
        if (sliderAnim != null) StopCoroutine(sliderAnim);
        sliderAnim = StartCoroutine(AnimateSliderRoutine(target));
    }

    System.Collections.IEnumerator AnimateSliderRoutine(float target)
    {
        // start is read before the delay, so a change to globals.fGoalStateBeforeSet during the
        // wait does not affect this sweep.
        float start = globals.fGoalStateBeforeSet;
        float t = 0f;
        yield return new WaitForSeconds(fDelay);
        // A zero or negative duration jumps straight to the target. labGoal need not be shown
        // again here, because AnimateProgressTo hides it only for durations above 0.1 s.
        if (animDuration <= 0f)
        {
            ProgressSlider.value = target;

            if (labGoalPercentage)
            {
                labGoalPercentage.text = Mathf.RoundToInt(target).ToString() + "%";
            }

            sliderAnim = null;
            yield break;
        }

        // Each frame advances t by the frame time, maps t/animDuration through ease and lerps from
        // start to target. For example, with start 20 and target 80, halfway through on the
        // default ease-in-out curve (0.5 maps to 0.5) gives 50 on the slider and 50% in the label.
        while (t < animDuration)
        {
            t += (useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            float normalized = Mathf.Clamp01(t / animDuration);
            float eased = Mathf.Lerp(start, target, ease.Evaluate(normalized));
            ProgressSlider.value = eased;

            if (labGoalPercentage)
                labGoalPercentage.text = Mathf.RoundToInt(eased).ToString() + "%";

            yield return null;
        }

        // finalize exact value
        ProgressSlider.value = target;
        if (labGoalPercentage)
            labGoalPercentage.text = Mathf.RoundToInt(target).ToString() + "%";

        sliderAnim = null;

        // If you hid the text, show it now
        if (labGoal)
        {
            labGoal.gameObject.SetActive(true);
        }
    }

    private void UpdateUIWithPercent(int iGoalPercentage)
    {
        AnimateProgressTo(iGoalPercentage);
    }

    /// <summary>
    /// Returns the count in the current goal window, the target for that goal type and a percent
    /// clamped to 0..100. For example, 3 of 4 gives 75, 5 of 4 gives 125 clamped to 100, and a
    /// target of 0 or GOAL_NO gives 0.
    /// </summary>
    public (int count, int needed, int percent) CalculateGoalProgress()
    {
        var (fromUnix, toUnix) = TimeRanges.GetRangeUnixSeconds(globals.iGoal);

        // Count [from <= d <= to]
        int played = db.QueryCount(fromUnix, toUnix + 1);

        // Goal target
        int needed;
        needed = globals.iGoal switch
        {
            globals.Goal.GOAL_DAY => globals.iGoalDay,
            globals.Goal.GOAL_WEEK => globals.iGoalWeek,
            globals.Goal.GOAL_MONTH => globals.iGoalMonth,
            _ => 0 // GoalNo
        };

        // Percentage with safe divide
        int percent = needed > 0
            ? Mathf.Clamp(Mathf.RoundToInt(played * 100f / needed), 0, 100)
            : 0;

        return (played, needed, percent);
    }

    public void CountGoalState()
    {

        (int iGoalCount, int iGoalNeeded, int iGoalPercentage) = CalculateGoalProgress();
        // Each value in this log calls GetRangeUnixSeconds again, and each call reads the clock
        // anew.
        Debug.Log(string.Format("Goal={0} range: {1}..{2}  ",
        globals.iGoal,
        TimeRanges.GetRangeUnixSeconds(globals.iGoal).fromUnixSeconds,
        TimeRanges.GetRangeUnixSeconds(globals.iGoal).toUnixSeconds) +
        string.Format("{0:u} → ", DateTimeOffset.FromUnixTimeSeconds(TimeRanges.GetRangeUnixSeconds(globals.iGoal).fromUnixSeconds).ToLocalTime()) +
        string.Format("{0:u}", DateTimeOffset.FromUnixTimeSeconds(TimeRanges.GetRangeUnixSeconds(globals.iGoal).toUnixSeconds).ToLocalTime()));
       
        if (labGoal != null)
        {
            globals.bGoalReached = false;
        }

        if (iGoalPercentage < 100)
        {
            if (labGoal)
            {
                labGoal.text = parser.Txt("_GOALS_PROGRESS_1") + string.Format(" {0}/{1} ", iGoalCount, iGoalNeeded) + parser.Txt("_GOALS_PROGRESS_2");
            }

            if (labGoalComplete)
            {
                labGoalComplete.text = "";
            }
        }
        else
        {
            globals.bGoalReached = true;
            if (labGoal)
            {
                labGoal.text = parser.Txt("_GOALS_PROGRESS_1") + string.Format(" {0}/{1} ", iGoalCount, iGoalNeeded) + parser.Txt("_GOALS_PROGRESS_2");

                if (labGoalBig)
                {
                    // The percent reaches 100 only when needed is above zero, so this division
                    // never divides by zero. It uses the unclamped ratio, so meeting the target
                    // exactly (4 of 4 gives 100) picks an achievement text, while exceeding it (5
                    // of 4 gives 125) picks an overachievement text.
                    labGoalBig.text = GetAchievementText(Mathf.RoundToInt(iGoalCount * 100f / iGoalNeeded));
                }
            }

            if (labGoalComplete)
            {
                labGoalComplete.text = "";
            }
        }

        if (labGoalPercentage != null)
        {
            // The final percent shows at once; after fDelay the coroutine rewrites this label
            // while it sweeps up from the stored start value.
            labGoalPercentage.text = string.Format("{0}%", iGoalPercentage);
        }

        if (ProgressSlider != null)
        {
            ProgressSlider.minValue = 0f;
            ProgressSlider.maxValue = 100f;

            AnimateProgressTo(iGoalPercentage);
        }
    }

    private void OnEnable()
    {
        // Recounts each time the object is activated, since Update reacts only to a changed
        // counter.
        CountGoalState();
    }

    void Start()
    {

    }

    void Update()
    {
        if (GoProgress)
        {
            // GoProgress is shown for every goal except GOAL_NO.
            if (globals.iGoal == globals.Goal.GOAL_NO)
            {
                GoProgress.SetActive(false);
            }
            else
            {
                GoProgress.SetActive(true);
            }
        }

        // goals increments globals.iCalculateGoal when the goal type or a target changes, and each
        // mismatch here triggers one recount.
        if (iCalculateGoal != globals.iCalculateGoal)
        {
            iCalculateGoal = globals.iCalculateGoal;
            CountGoalState();
        }
    }
}
