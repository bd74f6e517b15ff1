/*
 * Clicks each main-menu button and checks the scene it opens, reloading MenuScene before every
 * further click.
 */
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void MenuButtonsOpenRegistrationAndHub()
    {
        Run("click Register", "wait 0.1");
        Assert.Equal("RegistrationScene", Active);

        Load("MenuScene");
        Run("click NoAccount", "wait 0.1");
        Assert.Equal("RegistrationScene", Active);

        Load("MenuScene");
        Run("click Play", "wait 0.1");
        Assert.Equal("Hub", Active);
    }
}
