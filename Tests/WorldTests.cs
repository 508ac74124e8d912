/*
 * Tests of the title and world scenes played through the frame host: title loading, creature
 * arrival timing, country switching, the world buttons and dialogs, caring for a creature up to
 * its level cap, and the robot dog. Creatures are looked up by name under World/OsiriGroup. Some
 * tests change App settings, player status or levels that later code reads; only OsiriScale is
 * restored here, in a finally block.
 */
using System;
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class WorldTests : GameTest
{
    /// <summary>
    /// Looked up again on each use, because scene loads replace the World object.
    /// </summary>
    static Transform OsiriGroup { get { return Find("World").transform.Find("OsiriGroup"); } }

    [Test]
    public void TitlePreloadsWorldThenItsScreenLeadsThere()
    {
        SceneManager.LoadScene("タイトル");
        Host.Step(1 / 60f);
        // One frame after loading, the title screen is not there yet; it appears later while the
        // active scene is still the title, and only the click moves to World.
        Assert.IsNull(Find("TitleScreen"));
        Until(() => Find("TitleScreen") != null);
        Assert.AreEqual("タイトル", SceneManager.GetActiveScene().name);
        Click("TitleScreen");
        Until(() => SceneManager.GetActiveScene().name == "World");
    }

    [Test]
    public void CreaturesVisitOnceEachAndAgainWhenTheTimeComes()
    {
        // The spawned creature should show this scale, checked below as a localScale of 2.
        App.DebugTemp.OsiriScale = 2;
        try
        {
            EnterWorld();
            Transform purin = OsiriGroup.Find("プリン");
            Assert.AreEqual(Vector3.one * 2, purin.localScale);
            Color shadow = Find("DefaultGroup/日本").GetComponent<Country>().Current.ShadowColor;
            // The creature's shadow should take its blue from the current country's shadow colour.
            Assert.AreEqual(shadow.b, purin.Find("プリン/Taiki/Shadow").GetComponent<SpriteRenderer>().color.b);
            // The next arrival is about 300 seconds away, which matches the default INTERVAL of 5
            // minutes; the tolerance is 2 seconds.
            Assert.AreEqual(300, (App.PlayerStatus.NextTimeOsiri - DateTime.Now).TotalSeconds, 2);

            // Forcing another update must not duplicate creatures that are already present.
            Find("World").GetComponent<World>().UpdateOsiri(true);
            Assert.AreEqual(1, OsiriGroup.Cast<Transform>().Count(t => t.name == "プリン"));
            Assert.AreEqual(1, OsiriGroup.Cast<Transform>().Count(t => t.name == "モチ"));

            Object.Destroy(purin.gameObject);
            // With the next arrival still about 300 seconds away, the destroyed creature must not
            // return on its own.
            App.Settings.TIME_SPEED = 10;
            Frames(0.1f);
            Assert.IsNull(OsiriGroup.Find("プリン"));
            // Moving the next arrival time into the past should bring the creature back within a
            // second.
            App.PlayerStatus.NextTimeOsiri = DateTime.Now.AddSeconds(-1);
            Until(() => OsiriGroup.Find("プリン") != null, 1);
            // The new interval is 30 seconds, that is 300 seconds divided by TIME_SPEED 10.
            Assert.AreEqual(30, (App.PlayerStatus.NextTimeOsiri - DateTime.Now).TotalSeconds, 2);
        }
        finally
        {
            App.DebugTemp.OsiriScale = 1;
        }
    }

    [Test]
    public void CountrySwitchShowsOnlyThatCountryAndItsCreatures()
    {
        // Switching country pauses time at scale 0 and then resumes at GAME_SPEED, here 2.
        App.Settings.GAME_SPEED = 2;
        EnterWorld();
        App.PlayerStatus.CountryName = "LA";
        Frames(0.05f);
        Assert.AreEqual(0, Time.timeScale);
        Until(() => Time.timeScale == 2, 2);
        Assert.IsNotNull(Find("DefaultGroup/LA"));
        Assert.IsNull(Find("DefaultGroup/日本"));
        Image back = Find("World").transform.Find("MofuMofuGroup/UICanvas/BackButton").GetComponent<Image>();
        // The back button takes its sprite from the new country's folder.
        Assert.AreEqual("Countries/LA/BackButton", back.sprite.name);
        // Only the new country's creature comes; the previous country's creature is absent.
        Until(() => OsiriGroup.Find("モチ") != null, 2);
        Assert.IsNull(OsiriGroup.Find("プリン"));
    }

    [Test]
    public void WorldButtonsOpenDialogsShareAndThePuzzle()
    {
        EnterWorld();
        Click("OyatsuButton");
        Click("Train2");
        Click("Katrina");
        Assert.IsNotNull(Find("OyatsuDialog"));
        Assert.IsNotNull(Find("AdMovieDialogTrain2"));
        Assert.IsNotNull(Find("HomeDialog"));

        // Cleared so that Single below finds only the URL opened by the share.
        Application.OpenedURLs.Clear();
        Click("ShareButton待機");
        // The share button is disabled while sharing and enabled again within 0.3 seconds.
        Assert.IsFalse(Find("ShareButton待機").GetComponent<Button>().interactable);
        Frames(0.3f);
        Assert.IsTrue(Find("ShareButton待機").GetComponent<Button>().interactable);
        // ShowShareDialog escapes the share text into the URL, so the escaped form is what is
        // searched for.
        StringAssert.Contains(Uri.EscapeDataString("アプリ名"), Application.OpenedURLs.Single());

        Click("プリン");
        Frames(0.1f);
        // Tapping the creature opens its speech balloon, and tapping Screen closes it.
        Assert.IsNotNull(Find("FukidasiSet"));
        Click("Screen");
        Assert.IsNull(Find("FukidasiSet"));

        Click("PuzzleButton");
        Until(() => SceneManager.GetActiveScene().name == "Puzzle", 2);
    }

    [Test]
    public void CreatureCareFromSnackToPettingAndLevelMax()
    {
        EnterWorld();
        // Calls every creature, so the one tapped below is present.
        Find("World").GetComponent<World>().CallAllOsiri();
        Frames(1);
        Click("プリン");
        Frames(0.1f);
        Click("OyatsuFukidasi");
        // One snack leaves the stored level at 2.
        Assert.AreEqual(2, App.DataRangeClass.Get("プリン"));
        Assert.IsNotNull(Find("プリン/Oyatsu(Clone)"));
        Assert.AreEqual("Sounds/Oyatsu", AudioSource.PlayedClips.Last());
        Frames(0.8f);
        Assert.IsNotNull(Find("プリン/プリン/Oyatsu"));
        Until(() => Find("プリン/プリン/Taiki") != null, 2);

        Click("プリン");
        Frames(0.1f);
        Click("Mofumofu2");
        Until(() => Find("MofuMofuGroup") != null, 2);
        Assert.IsNotNull(Find("プリン/MofuMofu2"));
        Assert.IsNull(Find("モチ/Taiki"));

        // A drag of 200 to the right over five frames should turn the petting sprite, seen as a
        // negative x scale.
        Host.Press(Find("World"));
        for (int i = 1; i <= 5; i++)
        {
            Host.MousePosition += new Vector3(40, 0, 0);
            Host.Step(1 / 60f);
        }
        Host.Release();
        Assert.Less(Find("プリン/MofuMofu2").transform.localScale.x, 0);

        // Holding for 5.5 seconds should produce the petting effect.
        Host.Press(Find("World"));
        Frames(5.5f);
        Host.Release();
        Assert.IsNotNull(Find("MofuMofuEffectParticle"));

        // Level 3 equals OsiriStatus.MAX_LEVEL; leaving petting then shows the level-max screen,
        // and the stored level reads 4.
        App.DataRangeClass.Set("プリン", 3);
        Click("BackButton");
        Until(() => Find("LevelMaxScreen") != null, 2);
        Assert.AreEqual(4, App.DataRangeClass.Get("プリン"));
        Assert.IsNotNull(Find("DefaultGroup/UICanvas"));
    }

    [Test]
    public void PettingThatEndsMidMotionLeavesTheIdleMotionRunning()
    {
        // Preset level so that the petting option Mofumofu2 is offered.
        App.DataRangeClass.Set("プリン", 2);
        EnterWorld();
        Click("プリン");
        Frames(0.1f);
        Click("Mofumofu2");
        Until(() => Find("MofuMofuGroup") != null, 2);
        Host.Press(Find("World"));
        for (int i = 1; i <= 5; i++)
        {
            Host.MousePosition += new Vector3(40, 0, 0);
            Host.Step(1 / 60f);
        }
        // Released right after the drag, while the petting motion is still playing.
        Host.Release();
        Click("BackButton");
        Until(() => Find("プリン/プリン/Taiki") != null, 2);
        Frames(1);
        // The idle animator's Speed must be back at 1.
        Assert.AreEqual(1, Find("プリン/プリン/Taiki").GetComponent<Animator>().GetFloat("Speed"));
    }

    [Test]
    public void CreatureLeavesWhenItsStayRunsOut()
    {
        EnterWorld();
        // A stay this short runs out on the next frame.
        Find("プリン/プリン").GetComponent<WorldOsiri>().RestStayTime = 1e-6f;
        Until(() => OsiriGroup.Find("プリン") == null, 2);
    }

    [Test]
    public void CreatureWhoseStayRunsOutWhileEatingLeavesAfterTheSnack()
    {
        EnterWorld();
        Click("プリン");
        Frames(0.1f);
        Click("OyatsuFukidasi");
        Frames(0.8f);
        // The stay runs out mid-snack; the snack remains and the creature leaves only after it.
        Find("プリン/プリン").GetComponent<WorldOsiri>().RestStayTime = 1e-6f;
        Frames(0.2f);
        Assert.IsNotNull(Find("プリン/プリン/Oyatsu"));
        Until(() => OsiriGroup.Find("プリン") == null, 2);
    }

    [Test]
    public void FiveQuickTapsSendTheRobotDog()
    {
        EnterWorld();
        for (int i = 0; i < 5; i++)
        {
            // None of the first four taps brings the robot.
            Assert.IsNull(Find("Robot"));
            Click("WorldItemManager");
            // Taps 0.05 seconds apart count as quick.
            Frames(0.05f);
        }
        Frames(0.2f);
        Assert.IsNotNull(Find("Robot"));
        // While the robot is out, the item sprite is hidden, its back is shown and the tap
        // collider is off.
        Assert.IsFalse(Find("WorldItem1").GetComponent<SpriteRenderer>().enabled);
        Assert.IsNotNull(Find("WorldItem1/WorldItemBack"));
        Assert.IsFalse(Find("WorldItemManager").GetComponent<Collider2D>().enabled);

        Click("Robot");
        Assert.IsNotNull(Find("AdMovieDialogRobot"));
        // Up to 20 seconds for the robot to leave, after which the item shows again.
        Until(() => Find("Robot") == null, 20);
        Frames(0.5f);
        Assert.IsTrue(Find("WorldItem1").GetComponent<SpriteRenderer>().enabled);

        for (int i = 0; i < 5; i++)
        {
            Click("WorldItemManager");
            // Taps 0.2 seconds apart do not bring the robot.
            Frames(0.2f);
        }
        Frames(0.2f);
        Assert.IsNull(Find("Robot"));
    }
}
