/*
 * Calls globals' static helpers directly: licence validation, the exercise catalogue by group and
 * slot, release schedule and type flags, the random pool built from favourites, groups or body
 * groups, Unix time and server URL rewriting. Many helpers read static settings assigned just
 * before the call, so Dispose clears the server URL and favourite count that these tests change.
 */
using Xunit;

// globals: licence refusals, catalogue, random pool, Unix time, the -server setting.
public class GlobalsTests : IDisposable
{
    // no scene left over from another test (its service check would count as offline)
    public GlobalsTests() => AppRun.Fresh();

    public void Dispose()
    {
        globals.sServerUrl = "";
        globals.iFavCount = 0;
    }

    [Theory]
    [InlineData(null)]
    [InlineData("ABCDEFGHIJKLMNOPQRST20000ZZZZ")]   // 29 characters
    [InlineData("ABCDEFGHIJKLMNOPQRST20000ZZZZZ")]  // check is not hex, never matches
    public void LicenceRefused(string sCode)
    {
        // Each refused code yields default(DateTime) rather than an exception.
        Assert.Equal(default(DateTime), globals.LicenceValidate(sCode));
    }

    [Fact]
    public void GroupSlotsEndWithDownloadTileThenZero()
    {
        // Group 1 has four exercises, so slot 5 holds 1999 and slot 6 holds 0; group 2 reaches
        // 1999 at slot 4; slot 1 of group 17 is 0.
        Assert.Equal(101, globals.GetExNumberSub(1, 1));
        Assert.Equal(104, globals.GetExNumberSub(1, 4));
        Assert.Equal(1999, globals.GetExNumberSub(1, 5));
        Assert.Equal(0, globals.GetExNumberSub(1, 6));
        Assert.Equal(1999, globals.GetExNumberSub(2, 4));
        Assert.Equal(0, globals.GetExNumberSub(17, 1));
    }

    [Fact]
    public void ReleaseScheduleAndType()
    {
        Assert.True(globals.CheckReleaseSchedule(101));
        Assert.False(globals.CheckReleaseSchedule(603));   // 2099
        Assert.False(globals.CheckReleaseSchedule(9999));
        // Type flags combine by bitwise OR; 1201 carries both the standing and the rubber-band
        // flag.
        Assert.Equal(Constants.EXTYPE_STAND | Constants.EXTYPE_RUBBERBAND, globals.GetExType(1201));
    }

    static int[] Pool(int iRandom)
    {
        // Sets the random mode, rebuilds the pool and sorts only its used part, iRandomPoolSize
        // entries, so comparisons do not depend on shuffle order.
        globals.iRandomSettings = iRandom;
        globals.initRandomPool();
        int[] pool = globals.iRandomPool.Take(globals.iRandomPoolSize).ToArray();
        Array.Sort(pool);
        return pool;
    }

    [Fact]
    public void PoolFromFavouritesReleasedOnly()
    {
        globals.iFavourites = new int[100];
        new[] { 301, 603, 101, 202 }.CopyTo(globals.iFavourites, 0);
        globals.iFavCount = 4;
        // 603 is dropped as not yet released, as CheckReleaseSchedule reports above; the other
        // three come back sorted.
        Assert.Equal(new[] { 101, 202, 301 }, Pool(Constants.RANDOM_FAVOURITES));
    }

    [Fact]
    public void PoolFromGroupsWithPosture()
    {
        globals.iSettingsRandomGroups = 1;   // group 1: 101 sit, 102 stand, 103 both, 104 sit
        Assert.Equal(new[] { 101, 102, 103, 104 }, Pool(Constants.RANDOM_GROUPS));
        // Adding a posture flag filters the group: sitting keeps 101, 103 and 104, standing keeps
        // 102 and 103, and 103 fits both.
        Assert.Equal(new[] { 101, 103, 104 }, Pool(Constants.RANDOM_GROUPS + Constants.RANDOM_SITTING));
        Assert.Equal(new[] { 102, 103 }, Pool(Constants.RANDOM_GROUPS + Constants.RANDOM_STANDING));
        // Group bits count from zero, so 1 << 5 selects the group whose numbers start at 601.
        globals.iSettingsRandomGroups = 1 << 5;   // eyes, 603 not released
        Assert.Equal(new[] { 601, 602 }, Pool(Constants.RANDOM_GROUPS));
    }

    [Fact]
    public void PoolFromBodyGroups()
    {
        globals.iSettingsBodyGroups = 512;   // voice
        Assert.Equal(new[] { 1501, 1502, 1503 }, Pool(Constants.RANDOM_BODY_GROUPS));
        // Adding 2 to the body-group mask keeps only standing exercises, which drops 1502.
        globals.iSettingsBodyGroups = 512 + 2;   // standing only
        Assert.Equal(new[] { 1501, 1503 }, Pool(Constants.RANDOM_BODY_GROUPS));
    }

    [Fact]
    public void RandomVideoComesFromPool()
    {
        globals.iSettingsRandomGroups = 1;
        int[] pool = Pool(Constants.RANDOM_GROUPS);
        Assert.Contains(globals.GetRandomVideo(), pool);
    }

    [Fact]
    public void UnixTimeRoundTrip()
    {
        DateTime dt = new DateTime(2024, 3, 1, 12, 30, 15, DateTimeKind.Local);
        Assert.Equal(dt, globals.FromUnixTime(globals.ToUnixTime(dt)));
        // The epoch in UTC gives 0; the local round trip above shows the conversion accounts for
        // the local offset.
        Assert.Equal(0, globals.ToUnixTime(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)));
        // The current time must agree with UtcNow in whole seconds to within two seconds either
        // way.
        Assert.InRange(globals.ToUnixTime(DateTime.Now) - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -2, 2);
    }

    [Fact]
    public void ServerUrlOffAndOn()
    {
        string url = "https://api1.backend.example/api/register?x=1";
        Assert.Equal(url, globals.ServerUrl(url));
        globals.sServerUrl = "http://127.0.0.1:5000/";
        // With sServerUrl set, the original URL loses its scheme and its host and path are
        // appended to the server address; with it empty the URL is returned unchanged.
        Assert.Equal("http://127.0.0.1:5000/api1.backend.example/api/register?x=1", globals.ServerUrl(url));
    }
}
