using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class CoreTests
{
    [Fact]
    public void BallisticsAimsAStaticTargetAndFindsNoSolutionOutOfRange()
    {
        // The target lies sqrt(10² + 30²) ≈ 31.62 m away horizontally and 2.5 m above the shooter.
        Vector3 shooter = new Vector3(0, 1.5f, 0), target = new Vector3(10, 4, 30);
        const float speed = 70;
        Vector3 dir = Ballistics.ComputeDirectionForStaticTarget(shooter, target, speed);

        // The flight under the arrow's gravity reaches the target's height at its horizontal distance.
        Vector3 horizontal = MiscUtilities.GetHorizontalComponent(target - shooter);
        Vector3 dirHorizontal = MiscUtilities.GetHorizontalComponent(dir);
        // The horizontal part of the aim must point straight at the target, within 0.01 degree.
        Assert.True(Vector3.Angle(horizontal, dirHorizontal) < 0.01f);
        // Flight time is the horizontal distance over the horizontal speed; with dir.y below 0.2
        // the horizontal part of dir exceeds 0.98, so t lies close to 31.62 / 70 ≈ 0.45 s.
        float t = horizontal.magnitude / (speed * dirHorizontal.magnitude);
        // Height at time t is y0 + v·dir.y·t − g·t²/2, with the arrow's own gravity constant; it
        // must match the target height to 2 decimals.
        float height = shooter.y + speed * dir.y * t - 0.5f * ArrowControls.kGravity * t * t;
        Assert.Equal(target.y, height, 2);
        Assert.True(dir.y < 0.2f);   // the flat one of the two arcs
        // flightTimeFromTo must agree with the time traced above to 3 decimals.
        Assert.Equal(t, Ballistics.flightTimeFromTo(shooter, target, speed), 3);

        // A target 100 m away at speed 10 counts as out of reach; the no-solution result is a zero
        // direction and a zero flight time.
        Vector3 far = new Vector3(0, 0, 100);
        Assert.Equal(Vector3.zero, Ballistics.ComputeDirectionForStaticTarget(Vector3.zero, far, 10));
        Assert.Equal(0f, Ballistics.flightTimeFromTo(Vector3.zero, far, 10));
    }

    [Fact]
    public void LineIntersectsPlanesSpheresAndCones()
    {
        // The direction (0, 2, 0) is not of unit length, so the checks do not depend on a
        // normalized direction.
        var line = new Line(Vector3.zero, new Vector3(0, 2, 0));
        // The plane is built from a point and then a normal: through (3, 5, 1) facing up means y =
        // 5, met by the y axis at (0, 5, 0).
        Assert.True(line.Intersect(new Plane(new Vector3(3, 5, 1), Vector3.up)));
        // Assert.Equal on Vector3 goes through IEquatable.Equals, which compares exactly, not
        // through the tolerant == operator.
        Assert.Equal(new Vector3(0, 5, 0), line.intersections[0]);
        // A plane x = 3 is parallel to a line along y at x = 0, so there is no hit and the count
        // of intersections is reset to 0.
        Assert.False(line.Intersect(new Plane(new Vector3(3, 5, 1), Vector3.right)));
        Assert.Equal(0, line.numIntersections);

        // Along +x from x = −10 through a sphere of radius 2 at the origin, the two points come
        // back with the far one, (2, 0, 0), first.
        line = new Line(new Vector3(-10, 0, 0), Vector3.right);
        Assert.True(line.Intersect(new Sphere(Vector3.zero, 2)));
        Assert.Equal(Line.EIntersectionType.IT_SEGMENT, line.intersectionType);
        Assert.Equal(new Vector3(2, 0, 0), line.intersections[0]);
        Assert.Equal(new Vector3(-2, 0, 0), line.intersections[1]);
        // Moved up by the radius, the line only touches the sphere, at (0, 2, 0), giving a single
        // point.
        line.origin = new Vector3(-10, 2, 0);
        Assert.True(line.Intersect(new Sphere(Vector3.zero, 2)));
        Assert.Equal(Line.EIntersectionType.IT_POINT, line.intersectionType);
        Assert.Equal(new Vector3(0, 2, 0), line.intersections[0]);
        line.origin = new Vector3(-10, 3, 0);
        Assert.False(line.Intersect(new Sphere(Vector3.zero, 2)));

        // A 45 degree cone opening along +z from the origin.
        var cone = new Cone(Vector3.zero, Vector3.forward, Mathf.PI / 4);
        // At z = 5 the radius is 5, so the line along x meets the cone at x = ±5, again with the
        // +x point first.
        line = new Line(new Vector3(-10, 0, 5), Vector3.right);
        Assert.True(line.Intersect(cone));
        Assert.Equal(Line.EIntersectionType.IT_SEGMENT, line.intersectionType);
        Assert.Equal(2, line.numIntersections);
        Assert.True(Vector3.Distance(new Vector3(5, 0, 5), line.intersections[0]) < 1e-3f);
        Assert.True(Vector3.Distance(new Vector3(-5, 0, 5), line.intersections[1]) < 1e-3f);
        // At z = −5 only the mirrored half of the double cone lies in the way, and that half
        // counts as no hit.
        line.origin = new Vector3(-10, 0, -5);   // meets only the mirrored cone behind the vertex
        Assert.False(line.Intersect(cone));
        // A line along +z at x = 1 enters the cone where z = |x|, at (1, 0, 1), and never leaves
        // it; for such a ray the second slot holds the direction (0, 0, 1) rather than a second
        // point.
        line = new Line(new Vector3(1, 0, 0), Vector3.forward);
        Assert.True(line.Intersect(cone));
        Assert.Equal(Line.EIntersectionType.IT_RAY, line.intersectionType);
        Assert.True(Vector3.Distance(new Vector3(1, 0, 1), line.intersections[0]) < 1e-3f);
        Assert.Equal(Vector3.forward, line.intersections[1]);
    }

    [Fact]
    public void TargetRangePlayerBanksRoundScores()
    {
        var player = new TargetRangePlayer(0, 3);
        // Three shots use up the three arrows given to the constructor.
        for (int i = 0; i < 3; i++) player.OnShoot();
        Assert.Equal(0, player.numArrows);
        player.SetRoundScore(7);
        // ResetRound banks the 7, gives the 3 arrows back and zeroes the round score; the total
        // then counts banked rounds plus the current one, 7 + 5 = 12.
        player.ResetRound();
        Assert.Equal(3, player.numArrows);
        Assert.Equal(0, player.roundScore);
        player.SetRoundScore(5);
        Assert.Equal(12, player.GetTotalScore());
        // ResetAll clears every score and sets the arrow count to its argument.
        player.ResetAll(9);
        Assert.Equal(0, player.GetTotalScore());
        Assert.Equal(9, player.numArrows);
    }

    [Fact]
    public void VectorAveragerKeepsTheLatestN()
    {
        var averager = new VectorAverager(3);
        // An empty averager gives the zero vector.
        Assert.Equal(Vector3.zero, averager.GetAverage());
        for (int i = 1; i <= 5; i++) averager.AddVector(new Vector3(i, 0, 2 * i));
        // With room for 3, only the vectors for 3, 4 and 5 remain: x averages to 4 and z to 2·4 =
        // 8.
        Assert.Equal(new Vector3(4, 0, 8), averager.GetAverage());
        averager.Clear();
        averager.AddVector(Vector3.one);
        Assert.Equal(Vector3.one, averager.GetAverage());
    }

    [Fact]
    public void TranslationsUseTheLanguageColumnElseEnglish()
    {
        Fresh(RuntimePlatform.WindowsPlayer);
        TranslationManager german = NewTranslations(SystemLanguage.German), french = NewTranslations(SystemLanguage.French);
        // The German column is used, and its text may hold a line break.
        Assert.Equal("Zurück", german.GetText("Back"));
        Assert.Equal("Bist du Links-\noder Rechtshänder?", german.GetText("LeftOrRight"));
        // French texts fall back to the English column, and format placeholders survive as {0} and
        // {1}.
        Assert.Equal("Back", french.GetText("Back"));
        Assert.Equal("Round 2 of 3", string.Format(french.GetText("RoundXofY"), 2, 3));
        // An unknown key comes back prefixed with '!', and a message naming it goes to the log.
        Assert.Equal("!NoSuchText", french.GetText("NoSuchText"));
        Assert.Contains(Game.log, l => l.Contains("No entry for 'NoSuchText'"));
    }

    [Fact]
    public void ConfigurationIsWrittenEncryptedAndReadBackByANewInstance()
    {
        Fresh(RuntimePlatform.WindowsPlayer);
        ConfigurationManager c = NewConfiguration();
        // No save call comes between these setters and reading the file, so the test expects the
        // properties themselves to write configuration.dat.
        c.hasShownLevelTip_TargetRangeFarWithWind = true;
        c.hasShownTutorial = true;
        c.isRightHanded = false;
        c.hasPlayedAtLeastOnce = true;
        c.askedHandedness = true;
        c.vibrate = true;
        c.sound = false;
        c.music = false;
        c.targetRangeRange = 3;
        c.targetRangeShortScore = 11;
        c.targetRangeMidScore = 22;
        c.targetRangeFarScore = 33;
        c.targetRangeFarWindScore = 44;

        string file = Path.Combine(Game.data, "configuration.dat");
        // Latin-1 maps each byte to one character, so any bytes can be searched as text.
        string raw = File.ReadAllText(file, System.Text.Encoding.Latin1);
        // Neither field names nor the version key may appear in plain form in the file.
        Assert.DoesNotContain("shortScore", raw);
        Assert.DoesNotContain("version", raw);

        // A fresh object must read every value back from the file alone.
        c = NewConfiguration();
        Assert.True(c.hasShownLevelTip_TargetRangeFarWithWind && c.hasShownTutorial && c.hasPlayedAtLeastOnce && c.askedHandedness && c.vibrate);
        Assert.False(c.isRightHanded || c.sound || c.music);
        Assert.Equal(new[] { 3, 11, 22, 33, 44 },
            new[] { c.targetRangeRange, c.targetRangeShortScore, c.targetRangeMidScore, c.targetRangeFarScore, c.targetRangeFarWindScore });
    }

    static void Fresh(RuntimePlatform platform)
    {
        // A GUID folder gives each call an empty data directory, so nothing saved by an earlier
        // test is read.
        Game.data = Path.Combine(Path.GetTempPath(), "archery-tests", Guid.NewGuid().ToString("N"));
        Game.log.Clear();
        // The engine's log lines land in Game.log, where tests look for expected messages.
        EngineHost.log = line => Game.log.Add(line);
        EngineHost.Reset(Game.data, platform);
    }

    static TranslationManager NewTranslations(SystemLanguage language)
    {
        // The true argument lets Activator use a non-public constructor.
        var t = (TranslationManager)Activator.CreateInstance(typeof(TranslationManager), true);
        t.LoadLanguage(language);
        return t;
    }

    static ConfigurationManager NewConfiguration()
    {
        // Clearing the private static field 'instance' drops the object held from before, so
        // Instance cannot hand back the old object and its in-memory values.
        typeof(ConfigurationManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        return ConfigurationManager.Instance;
    }
}
