/*
 * Boots the host with a new record and checks that the title scene shows its best-stage text.
 * Clicking start then opens the deck scene, which shows 3000 coins and the same game manager
 * object.
 */
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class HostStartTests : HostTest
{
    [Fact]
    public void TheHostOpensTheTitleAndStartLeadsToTheDeckScreen()
    {
        Start();
        Run("wait 3", "show bestText # the title's best stage");
        Assert.Equal(1, SceneManager.activeSceneIndex);
        Assert.Contains("bestText: active True", output.ToString());
        Run("click TitleUI StartGame", "wait 3");
        Assert.Equal(2, SceneManager.activeSceneIndex);
        Assert.Equal("3000", Get<Text>("coinText").text);
        Assert.Same(M_GameManager.Instance.gameObject, Find("GameManager"));
    }
}
