using System.IO;
using UnityEngine;
using Xunit;

public class StartTests {
	// the loading bar grows, the menu comes after two seconds on its main screen, with the saved progress
	[Fact]
	public void BootShowsMainMenu (){
		// Prefs are written before Boot so that the saved money is loaded at startup.
		File.WriteAllText (Game.PrefsFile, "money\ti\t1234\nopPlayedTutorial\ti\t1\n");
		Program.Boot (Game.PrefsFile);
		Transform bar = (Object.FindObjectOfType (typeof (UISlicedSprite)) as UISlicedSprite).transform;
		Game.Run ("wait 0.2");
		float w = bar.localScale.x;
		Game.Run ("wait 1");
		Assert.True (bar.localScale.x > w);
		// At 1.2 seconds the two-second mark hasn't passed, so the loading scene must still be
		// current.
		Assert.Equal ("loading", Program.SceneName);
		string s = Game.Run ("wait 1.5", "show");
		Assert.Contains ("[msMain in newMenu]", s);
		Assert.Contains ("Play", s);
		MenuControl m = Global.menuControl;
		Assert.True (m.twMainMenuDown.gameObject.active && m.twSplash.gameObject.active && m.twLogos.gameObject.active);
		Assert.Equal (1234, Global.instance.money);
		Assert.Contains ("$1234", Game.Run ("click Play", "wait 0.5", "show"));
	}
}
