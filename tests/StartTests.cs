using Xunit;

public class StartTests {
	[Fact]
	public void BootShowsMainMenu (){
		Game.Boot ();
		string s = Game.Run ("show");
		Assert.Contains ("[msMain in newMenu]", s);
		Assert.Contains ("Play", s);
	}
}
