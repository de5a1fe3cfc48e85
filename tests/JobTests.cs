using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class JobTests {
	/// <summary>
	/// Climbs four folders from the test binaries, e.g. from tests/bin/Debug/&lt;framework&gt;/ to
	/// the folder that holds stubs.
	/// </summary>
	static string www = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/www"));

	// runs the built example on a stand-in server folder, steps on standard input, and returns what it printed
	static string run(string steps, string folder = null){
		// The folder is quoted so a path with spaces stays one argument. example.dll is looked up
		// in the test output folder.
		ProcessStartInfo si = new ProcessStartInfo("dotnet", "example.dll \"" + (folder ?? www) + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
		Process p = Process.Start(si);
		p.StandardInput.Write(steps);
		// Closing standard input ends the example's ReadLine loop, so the process exits and
		// ReadToEnd can return.
		p.StandardInput.Close();
		// Output is read to the end before WaitForExit, so a full pipe cannot stall the child.
		string o = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		return o;
	}

	// a copy of stubs/www with its configuration edited and the named files left out
	static string folder(Func<string, string> edit, params string[] without){
		// Only the mg.example host is copied, so requests for files of any other host get 404 from
		// the copy.
		string d = Directory.CreateTempSubdirectory().FullName, h = Directory.CreateDirectory(Path.Combine(d, "mg.example")).FullName;
		foreach(string f in Directory.GetFiles(Path.Combine(www, "mg.example")))
			if(Array.IndexOf(without, Path.GetFileName(f)) < 0) File.Copy(f, Path.Combine(h, Path.GetFileName(f)));
		string x = Path.Combine(h, "allcomman.xml");
		// The edit runs only when allcomman.xml was kept, so leaving that file out makes the edit
		// unused.
		if(File.Exists(x)) File.WriteAllText(x, edit(File.ReadAllText(x)));
		return d;
	}

	static string pkg = gameConfigs.gamePackageID;

	// the lines that hold one of the keys, each from its key on
	static string pick(string o, params string[] keys){
		// One line can add several pieces, one per key it holds, in key order. For example, a line
		// containing "Application.LoadLevel cartMenu" with key "LoadLevel" gives "LoadLevel
		// cartMenu".
		return string.Join(" ", o.Split('\n').SelectMany(l => keys.Where(l.Contains).Select(k => l.Substring(l.IndexOf(k)).Trim())));
	}

	[Fact]
	public void startUpReadsTheBackupHostElseTheBundledCopy(){
		string o = run("");
		Assert.Contains("Analytics event gamexml/s3error", o);
		Assert.Contains("stand-in server: https mg.example", o);
		Assert.Contains("Balutm xml is loading from backup bribevia", o);
		Assert.Contains("menu link to market://details?id=com.example.menuadgame", o);
		Assert.Contains("balutm Action Menu=Actionchartboost", o);
		Assert.Contains("balutm Action Levelfail=Actionadmob", o);
		Assert.Contains("Chartboost interstitial cached", o);
		Assert.DoesNotContain("ERROR:", o);

		o = run("", folder(x => x, "allcomman.xml"));
		Assert.Contains("Analytics event gamexml/timuzerror", o);
		Assert.Contains("balutm No need menuAd going menu", o);
		Assert.Contains("Application.LoadLevel cartMenu", o);
		Assert.DoesNotContain("menu link to", o);

		// A configuration cut to 40 characters, or one with its tags starting g1 renamed, is
		// expected to make the game fall back to the bundled copy.
		foreach(Func<string, string> bad in new Func<string, string>[] { x => x.Remove(40), x => x.Replace("<g1", "<gx") }){
			o = run("", folder(bad));
			Assert.Contains("Unity XMl incomplete, loading the local one", o);
			Assert.Contains("Application.LoadLevel cartMenu", o);
		}
	}

	[Fact]
	public void firstRunReportsTheInstallOnce(){
		// There are two page steps, yet installcount.php is expected once. The (1) is the server's
		// hit count for that name.
		Assert.Equal("installcount.php?gamesid=" + pkg + " (1)", pick(run("menupage\nmenupage\n"), "installcount"));
	}

	[Fact]
	public void pagesRunTheirAds(){
		Assert.Equal("interstitial shown GPLUS(false) pagesn/Menu LOADADMOB() SHOWADMOB() GPLUS(f) pagesn/INGame interstitial shown GPLUS(true) pagesn/LComplete GPLUS(true) pagesn/LFail interstitial shown GPLUS(false) pagesn/Menu",
			pick(run("menupage\ningamepage\nlevelcompletpage\nlevelfailpage\nmenupage\n"), "interstitial shown", "GPLUS", "pagesn", "LOADADMOB", "SHOWADMOB"));
	}

	[Fact]
	public void adMobIsPacedWithTheRatingPromptBetween(){
		// Each wait n runs about n/.1 frames of .1 s, so the pacing is in game time, not wall
		// time.
		Assert.Equal("SHOWADMOB() no rating popup.. LOADADMOB() no rating popup.. SHOWADMOB() LOADADMOB() SHOWRATING() SHOWADMOB() no rating popup..",
			pick(run("ingamepage\nwait 74\ningamepage\nwait 6\ningamepage\nwait 15\ningamepage\nwait 88\ningamepage\nwait 360\ningamepage\ningamepage\n"), "LOADADMOB", "SHOWADMOB", "SHOWRATING", "no rating"));
	}

	[Fact]
	public void menuAdTapOpensItsLinkAndLoadsTheMenu(){
		// The ad covers x 80 to 720 and y 48 to 432, so 400,240 hits it and 10,10 misses. Both
		// taps then load the menu.
		Assert.Equal("OpenURL market://details?id=com.example.menuadgame LoadLevel cartMenu", pick(run("tap 400 240\n"), "OpenURL", "LoadLevel"));
		Assert.Equal("LoadLevel cartMenu", pick(run("tap 10 10\n"), "OpenURL", "LoadLevel"));
	}

	[Fact]
	public void moreGamesOpensTheMenuAdLink(){
		Assert.Equal("OpenURL market://details?id=com.example.menuadgame", pick(run("moreGames\n"), "OpenURL"));
	}

	[Fact]
	public void promoPopupTapIsReportedAndOpened(){
		string o = run("tap 0 0\nlevelcompletpage\ntap 700 250\nsetPoupPos .1 .1 11\nsetPoupSize .3\ntap 100 100\nhidePoup\ntap 100 100\nlevelfailpage\ntap 100 100\nmenupage\ntap 100 100\ningamepage\ntap 100 100\n");
		// The split count minus one is the number of popupadclick occurrences in the log.
		Assert.Equal(3, o.Split("pages/popupadclick").Length - 1);
		// The (3) counts every click.php request in this run, whatever its query, since the server
		// counts by file name.
		Assert.Contains("click.php?click_from=" + pkg + "&click_to=com.example.promogame&click_type=mgpopup (3)", o);
		Assert.Contains("OpenURL market://details?id=com.example.promogame&referrer=" + pkg + "_mgpopup\n", o);
	}

	[Fact]
	public void clickIsReportedToTheStatsServer(){
		Assert.Contains("click.php?click_from=" + pkg + "&click_to=com.example.other&click_type=mgexit (1)", run("clickstorePHP com.example.other mgexit\n"));
	}

	[Fact]
	public void backKeyQuits(){
		// Application.Quit exits the process, so the menupage step never runs and no ADActions
		// line appears.
		Assert.Equal("Quit", pick(run("back\nmenupage\n"), "Quit", "ADActions"));
	}

	[Fact]
	public void dailyNotificationIsScheduled(){
		Assert.Contains("Local notification \"Tap to run now..\" due in 86400 s", run(""));
	}

	[Fact]
	public void failedImagesShowNothingAndAReferrerLinkOpensUnchanged(){
		string o = run("levelcompletpage\ntap 700 250\n", folder(x => x, "menuad2.png", "popup.png"));
		Assert.Equal("menu ad png NOT loaded=404 Not Found LoadLevel cartMenu", pick(o, "menu ad", "LoadLevel", "popupadclick", "click.php"));
		// &amp; becomes & once the XML is parsed, so the link already has a referrer and is
		// expected to open without another one added.
		o = run("tap 0 0\nlevelcompletpage\ntap 700 250\n", folder(x => x.Replace("promogame\"", "promogame&amp;referrer=x\"")));
		Assert.Contains("OpenURL market://details?id=com.example.promogame&referrer=x\n", o);
	}

	[Fact]
	public void noAdsBoughtOrNoMobileRunNoAds(){
		StringWriter w = new StringWriter();
		// Redirects output for the whole test process, so this test's log is read back from w.
		Console.SetOut(w);
		// Set in the process's in-memory prefs before the scene is loaded.
		PlayerPrefs.SetString(gameConfigs.NoAdsDone, "true");
		StandInServer.start(www);
		gameConfigs gc = Program.loadingScene();
		foreach(string p in new[] { "menupage", "ingamepage", "levelcompletpage", "levelfailpage" }) gc.runActions(p);
		Assert.Equal("GPLUS(false) GPLUS(f) GPLUS(true) GPLUS(true)", pick(w.ToString(), "interstitial shown", "GPLUS", "LOADADMOB", "SHOWADMOB"));
		// ForMobile is static, so it stays false for the rest of this test process.
		gameConfigs.ForMobile = false;
		gc.runActions("menupage");
		Assert.EndsWith("You Don't Have Mobile..?menupage\n", w.ToString());
	}
}
