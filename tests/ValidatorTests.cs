/*
 * Each case runs the check on a new bare object carrying the component, so no scene or engine
 * reset is needed.
 */
using Xunit;

// validator.TimeValidate: the stored clock forms pass, anything else is refused.
public class ValidatorTests
{
    /// <summary>
    /// Dot or colon pass; 24 hours, minutes past 59, one minute digit, a comma or null fail.
    /// </summary>
    [Theory]
    [InlineData("8.50", true)]
    [InlineData("08:00", true)]
    [InlineData("23:59", true)]
    [InlineData("24.00", false)]
    [InlineData("8.60", false)]
    [InlineData("8.5", false)]
    [InlineData("8,50", false)]
    [InlineData(null, false)]
    public void TimeValidate(string sTime, bool bValid)
    {
        Assert.Equal(bValid, new UnityEngine.GameObject().AddComponent<validator>().TimeValidate(sTime));
    }
}
