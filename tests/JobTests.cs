using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class JobTests {
	static string www = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/www"));

	// runs the built example on a stand-in server folder, steps on standard input, and returns what it printed
	static string run(string steps, string folder = null){
		ProcessStartInfo si = new ProcessStartInfo("dotnet", "example.dll \"" + (folder ?? www) + "\"") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
		Process p = Process.Start(si);
		p.StandardInput.Write(steps);
		p.StandardInput.Close();
		string o = p.StandardOutput.ReadToEnd();
		p.WaitForExit();
		return o;
	}

	// a copy of stubs/www with its configuration edited and the named files left out
	static string folder(Func<string, string> edit, params string[] without){
		string d = Directory.CreateTempSubdirectory().FullName;
		foreach(string f in Directory.GetFiles(www))
			if(Array.IndexOf(without, Path.GetFileName(f)) < 0) File.Copy(f, Path.Combine(d, Path.GetFileName(f)));
		string x = Path.Combine(d, "allcomman.xml");
		if(File.Exists(x)) File.WriteAllText(x, edit(File.ReadAllText(x)));
		return d;
	}

	[Fact]
	public void startUpReadsTheBackupHostElseTheBundledCopy(){
		string o = run("");
		Assert.Contains("Analytics event gamexml/s3error", o);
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
	}
}
